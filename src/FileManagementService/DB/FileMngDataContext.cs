/*
 * EF Core context for the file-management store: nodes, the access entries on nodes, and each
 * user's list of root nodes. The provider and connection come in through the options.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.FileManagementService.Entities;

namespace GALREVAN.FileManagementService.DB
{
    public class FileMngDataContext : DbContext
    {
        public FileMngDataContext(DbContextOptions<FileMngDataContext> options) : base(options)
        {
        }

        public DbSet<NodeEntity> Nodes { get; set; } = null!;
        public DbSet<AclItemEntity> AclItems { get; set; } = null!;
        public DbSet<NodeUserEntity> NodeUsers { get; set; } = null!;
    }
}

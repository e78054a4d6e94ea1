/*
 * EF Core context for the user store: users, roles and the map between them. Each row is scoped by
 * its ApplicationId.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Identity.DB.Entities;

namespace GALREVAN.Identity.DB
{
    public class UsersManagementDataContext : DbContext
    {
        public UsersManagementDataContext(DbContextOptions<UsersManagementDataContext> options) : base(options)
        {
        }

        public DbSet<UserEntity> Users { get; set; } = null!;
        public DbSet<RoleEntity> Roles { get; set; } = null!;
        public DbSet<UserMapRoleEntity> UserMapRoles { get; set; } = null!;
    }
}

/*
 * Base class for repositories that run their own SQL against the file-management tables. It reads
 * table names from the EF model, so queries follow the mapping. It builds connections per
 * application through the connection-string resolver.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.Framework.DB;

namespace GALREVAN.FileManagementService.DB
{
    public class FileMngBaseRepository<TEntity>
    {
        private readonly FileMngDataContext _dbContext;
        private readonly IDbConnectionStringResolver _dbConnectionStringResolver;

        public FileMngBaseRepository(FileMngDataContext dbContext, IDbConnectionStringResolver dbConnectionStringResolver)
        {
            _dbContext = dbContext;
            _dbConnectionStringResolver = dbConnectionStringResolver;
        }

        /// <summary>
        /// The name is looked up in the model each time the property is read.
        /// </summary>
        protected string NodeEntityTableName => GetTableName<NodeEntity>();
        protected string AclItemEntityTableName => GetTableName<AclItemEntity>();

        /// <summary>
        /// Returns a new connection that is not yet open; the caller opens it and disposes it.
        /// </summary>
        protected IDbConnection GetConnection(Guid applicationId)
        {
            return new SqlConnection(_dbConnectionStringResolver.GetConnectionString(applicationId));
        }

        private string GetTableName<T>()
        {
            // Only entity types mapped in FileMngDataContext can be resolved; for any other T this
            // line fails.
            return _dbContext.Model.FindEntityType(typeof(T))!.GetTableName()!;
        }
    }
}

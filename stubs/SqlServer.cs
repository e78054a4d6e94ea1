// Stand-in for SQL Server, which does not run on these machines: UseSqlServer and SqlConnection
// hand the work to SQLite, which reads the bracketed T-SQL that UserRootNodeService sends.
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string? connectionString)
        {
            return optionsBuilder.UseSqlite(connectionString);
        }
    }
}

namespace Microsoft.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        static SqlConnection()
        {
            SqlMapper.AddTypeHandler(new GuidTypeHandler());
        }

        public SqlConnection(string? connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// SQLite keeps Guids as text, where SQL Server returns them as Guid.
        /// </summary>
        private class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
        {
            public override Guid Parse(object value)
            {
                return Guid.Parse((string)value);
            }

            public override void SetValue(IDbDataParameter parameter, Guid value)
            {
                parameter.Value = value;
            }
        }
    }
}

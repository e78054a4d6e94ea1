/*
 * Returns the connection string of the database that serves an application.
 */
namespace GALREVAN.Framework.DB
{
    public interface IDbConnectionStringResolver
    {
        string GetConnectionString(Guid applicationId);
    }
}

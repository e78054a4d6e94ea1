/*
 * Holds the user database connection string, which is bound from configuration.
 */
namespace GALREVAN.Identity.Business.Settings
{
    public class UserDbSettings
    {
        public string ConnectionString { get; set; } = string.Empty;
    }
}

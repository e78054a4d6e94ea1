using GALREVAN.Framework.DB;
using GALREVAN.Identity.Business.Settings;

namespace GALREVAN.Identity.Business.Application.Abstract
{
    /// <summary>
    /// Every application is served from the one database of the registered UserDbSettings.
    /// </summary>
    public class SettingsConnectionStringResolver : IDbConnectionStringResolver
    {
        private readonly UserDbSettings _settings;

        public SettingsConnectionStringResolver(UserDbSettings settings)
        {
            _settings = settings;
        }

        public string GetConnectionString(Guid applicationId)
        {
            return _settings.ConnectionString;
        }
    }
}

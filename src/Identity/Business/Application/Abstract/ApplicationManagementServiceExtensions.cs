/*
 * Registers SettingsConnectionStringResolver as the IDbConnectionStringResolver singleton, so
 * every scope shares one instance. That resolver needs UserDbSettings, so UserDbSettings must also
 * be registered wherever this is used.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.DB;

namespace GALREVAN.Identity.Business.Application.Abstract
{
    public static class ApplicationManagementServiceExtensions
    {
        public static IServiceCollection RegisterApplicationManagementServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IDbConnectionStringResolver, SettingsConnectionStringResolver>();
            return services;
        }
    }
}

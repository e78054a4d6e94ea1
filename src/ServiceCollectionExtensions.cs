/*
 * Registers the user root node sync and everything it depends on with the DI container. The
 * database settings are bound once and shared as a singleton. Both EF Core contexts are pooled
 * against the same SQL Server connection string. The identity, role and user-node services are
 * added with scoped lifetime, so each scope gets its own instances over the pooled contexts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.FileManagementService.Business;
using GALREVAN.FileManagementService.DB;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Business.AspNetUserLogins;
using GALREVAN.Identity.Business.Application.Abstract;
using GALREVAN.Identity.Business.Services;
using GALREVAN.Identity.Business.Settings;
using GALREVAN.Identity.DB;
using GALREVAN.Identity._2FA;

namespace GALREVAN.UserRootFileService.Business
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterUserRootFileComponents(this IServiceCollection services, IConfiguration configuration)
        {
            var dbSettings = configuration.GetSection("UserDbSettings").Get<UserDbSettings>();
            // Get returns null when the UserDbSettings section is absent, so the DbSettings
            // section is bound as the fallback.
            dbSettings = dbSettings ?? configuration.GetSection("DbSettings").Get<UserDbSettings>();
            services.AddSingleton(typeof(UserDbSettings), dbSettings);
            // The second argument caps each context pool at 1024 instances. The lambda reads
            // dbSettings when a context is configured, so both contexts use the connection string
            // chosen above.
            services.AddDbContextPool<UsersManagementDataContext>(x =>
            {
                x.UseSqlServer(dbSettings.ConnectionString);
            }, 1024);
            services.AddDbContextPool<FileMngDataContext>(x =>
            {
                x.UseSqlServer(dbSettings.ConnectionString);
            }, 1024);

            services.RegisterApplicationManagementServices(configuration);

            // UserRootNodeService takes FileMngDataContext, IRoleService, IUserMapRoleService,
            // IUserService and IUserNodeRepository, which this method registers.
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddScoped<IUserMapRoleService, UserMapRoleService>();           
            services.AddScoped<IRightMapRoleRepository, RightMapRoleRepository>();
            services.AddScoped<IUserAppService, UserAppService>();
            services.AddScoped<ITwoFactorAuthenticationResolver, TwoFactorAuthenticationResolver>();
            services.AddScoped<IUserService, UserService>();
            services.AddScoped<IRoleRepository, RoleRepository>();
            services.AddScoped<IRoleService, RoleService>();
            services.AddScoped<IRightRepository, RightRepository>();
            services.AddScoped<IUserNodeRepository, UserNodeRepository>();

            //UserRootNode
            services.AddScoped<IUserRootNodeService, UserRootNodeService>();
            services.AddScoped<IAspNetUserLoginRepository, AspNetUserLoginRepository>();
            return services;
        }
    }
}

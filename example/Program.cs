/*
 * Sets up services from appsettings.json, creates the database schemas when needed, and runs one
 * root-node sync for the application named on the command line. It then prints each stored user
 * row as the user id followed by that user's root node ids.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.FileManagementService.DB;
using GALREVAN.Identity.DB;
using GALREVAN.UserRootFileService.Business;

namespace GALREVAN.UserRootFileService.Example
{
    /// <summary>
    /// Syncs the root nodes of every user of an application and prints the saved NodeUsers rows.
    /// Usage: dotnet run --project example -- applicationId [type]
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            using var provider = new ServiceCollection().RegisterUserRootFileComponents(configuration).BuildServiceProvider();
            using var scope = provider.CreateScope();
            var files = scope.ServiceProvider.GetRequiredService<FileMngDataContext>();
            // EnsureCreated returns true only when it has just created the database, so the
            // file-management tables are added once, straight after the user tables, and are never
            // created again on later runs.
            if (scope.ServiceProvider.GetRequiredService<UsersManagementDataContext>().Database.EnsureCreated())
            {
                files.GetService<IRelationalDatabaseCreator>().CreateTables();
            }

            // The first argument must be present and parse as a Guid, otherwise the program stops
            // here with an exception before any sync runs.
            var applicationId = Guid.Parse(args[0]);
            // Without a second argument the sync gets an empty string as its type.
            var type = args.Length > 1 ? args[1] : string.Empty;
            await scope.ServiceProvider.GetRequiredService<IUserRootNodeService>().SyncUserRootNodeAsync(applicationId, type);
            // Reads back through the same scoped context the sync used, without tracking, filtered
            // to the one application.
            foreach (var row in files.NodeUsers.AsNoTracking().Where(x => x.ApplicationId == applicationId))
            {
                Console.WriteLine($"{row.UserId}: {string.Join(", ", row.RootNodeIdList)}");
            }
        }
    }
}

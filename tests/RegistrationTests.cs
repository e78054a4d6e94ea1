/*
 * Checks that registration resolves IUserRootNodeService to UserRootNodeService. It also checks
 * that the user database connection string falls back to DbSettings when only that key is set, and
 * comes from UserDbSettings when both keys are set.
 */
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Identity.Business.Settings;
using GALREVAN.UserRootFileService.Business;
using Xunit;

namespace GALREVAN.UserRootFileService.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void ResolvesTheServiceAndPrefersUserDbSettingsOverDbSettings()
        {
            var shared = new Dictionary<string, string?> { ["DbSettings:ConnectionString"] = "Data Source=shared.db" };
            using var provider = TestDb.Register(shared);
            using (var scope = provider.CreateScope())
            {
                Assert.IsType<UserRootNodeService>(scope.ServiceProvider.GetRequiredService<IUserRootNodeService>());
            }
            Assert.Equal("Data Source=shared.db", provider.GetRequiredService<UserDbSettings>().ConnectionString);

            shared["UserDbSettings:ConnectionString"] = "Data Source=users.db";
            // A second provider is built after the UserDbSettings key has been added, so both keys
            // are present.
            using var both = TestDb.Register(shared);
            Assert.Equal("Data Source=users.db", both.GetRequiredService<UserDbSettings>().ConnectionString);
        }
    }
}

/*
 * Each fixture gets its own application id and a new database file in the temp folder, and both
 * schemas are created there. Helpers seed users, roles, nodes and grants, run the service, and
 * read back the stored rows. Every helper opens its own scope, so each seeded row is saved before
 * the service runs and no read reuses a tracked context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.FileManagementService.DB;
using GALREVAN.FileManagementService.Entities;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.Framework.Entities;
using GALREVAN.Identity.DB;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.UserRootFileService.Business;

namespace GALREVAN.UserRootFileService.Tests
{
    // A fresh SQLite file wired through RegisterUserRootFileComponents, with seeding helpers.
    public class TestDb
    {
        public Guid AppId { get; } = Guid.NewGuid();
        public ServiceProvider Provider { get; }

        public TestDb()
        {
            var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.db");
            // Only UserDbSettings is set here, which exercises the key that registration prefers.
            Provider = Register(new Dictionary<string, string?> { ["UserDbSettings:ConnectionString"] = $"Data Source={file}" });
            using var scope = Provider.CreateScope();
            scope.ServiceProvider.GetRequiredService<UsersManagementDataContext>().Database.EnsureCreated();
            // CreateTables adds the file-management tables directly. EnsureCreated would skip this
            // step because it finds the database already holding tables.
            scope.ServiceProvider.GetRequiredService<FileMngDataContext>().GetService<IRelationalDatabaseCreator>().CreateTables();
        }

        /// <summary>
        /// Static, so a provider can be built from any settings without creating a database, as
        /// RegistrationTests does.
        /// </summary>
        public static ServiceProvider Register(Dictionary<string, string?> settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            return new ServiceCollection().RegisterUserRootFileComponents(configuration).BuildServiceProvider();
        }

        public T Add<T>(T entity) where T : BaseIdEntity
        {
            // Overwrites whatever Id and ApplicationId the caller set, so every seeded row gets a
            // new key and belongs to AppId.
            entity.Id = Guid.NewGuid();
            entity.ApplicationId = AppId;
            using var scope = Provider.CreateScope();
            // Nodes and access entries go to the file-management context. Users, roles and role
            // maps go to the user context.
            DbContext db = entity is NodeEntity or AclItemEntity
                ? scope.ServiceProvider.GetRequiredService<FileMngDataContext>()
                : scope.ServiceProvider.GetRequiredService<UsersManagementDataContext>();
            db.Add(entity);
            // Saving at once, in a scope that is then disposed, lets every later scope read the
            // entity.
            db.SaveChanges();
            return entity;
        }

        public UserEntity User(string name) => Add(new UserEntity { UserName = name });

        public RoleEntity Role(string code, params UserEntity[] members)
        {
            // The role is saved first so its Id exists, then one map row is added for each member.
            var role = Add(new RoleEntity { Code = code });
            foreach (var member in members)
            {
                Add(new UserMapRoleEntity { UserId = member.Id, RoleId = role.Id });
            }
            return role;
        }

        /// <summary>
        /// By default this creates a live, top-level "doc" folder with no owner. Tests pass a
        /// parentId to build chains, and pass the other values to build nodes that must be left
        /// out.
        /// </summary>
        public Guid Node(Guid? parentId = null, string type = "doc", string ownerId = "", bool isDeleted = false, string nodeType = "folder")
        {
            return Add(new NodeEntity { ParentId = parentId, Type = type, OwnerId = ownerId, IsDeleted = isDeleted, NodeType = nodeType }).Id;
        }

        public void Grant(Guid nodeId, Guid objectId, string objectCode)
        {
            // The object id is stored as the Guid's string form, because ObjectId is text.
            Add(new AclItemEntity { NodeId = nodeId, ObjectId = objectId.ToString(), ObjectCode = objectCode });
        }

        /// <summary>
        /// A user grant uses the user's name as its code. One test shows that a grant with the
        /// right id but another code does not count.
        /// </summary>
        public void Grant(Guid nodeId, UserEntity user) => Grant(nodeId, user.Id, user.UserName);

        /// <summary>
        /// The actor takes the user's ApplicationId, which Add has already set to AppId.
        /// </summary>
        public static RequestUser Actor(UserEntity user) => RequestUserUtils.CreateRequestUser(user.ApplicationId, user.Id, user.UserName);

        /// <summary>
        /// Each run resolves the service in a new scope and disposes that scope after the await, so
        /// two runs never share a context.
        /// </summary>
        public async Task Run(Func<IUserRootNodeService, Task> job)
        {
            using var scope = Provider.CreateScope();
            await job(scope.ServiceProvider.GetRequiredService<IUserRootNodeService>());
        }

        /// <summary>
        /// Reads AppId's rows unless another application is given. Each list is sorted so tests can
        /// compare lists without regard to stored order. ToDictionary throws on a repeated UserId,
        /// which also checks that each user has at most one row.
        /// </summary>
        public Dictionary<Guid, List<Guid>> Rows(Guid? applicationId = null)
        {
            using var scope = Provider.CreateScope();
            return scope.ServiceProvider.GetRequiredService<FileMngDataContext>().NodeUsers
                .Where(x => x.ApplicationId == (applicationId ?? AppId))
                .ToDictionary(x => x.UserId, x => x.RootNodeIdList.Order().ToList());
        }
    }
}

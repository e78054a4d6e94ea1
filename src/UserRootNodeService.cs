/*
 * Computes, for each user of an application, the topmost file-tree nodes that user can reach and
 * saves them as that user's root node list. Callers sync every user through the paged user
 * service, a single actor, or the users holding given roles, and each path ends in
 * InsertNodeUserEntity. That method calls BuildRootNodeIdsByRoles per user, which gets a SQL
 * filter and its parameters from BuildQueryExpression and pages matching node ids over a Dapper
 * connection. A non-empty type narrows nodes to that Type and also grants access through
 * ownership.
 */
using Dapper;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.Framework.DB;
using GALREVAN.Framework.Entities;
using GALREVAN.Framework.Hangfire;
using GALREVAN.Framework.Models;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Models.Models;
using GALREVAN.Identity.Models.UserModels;
using System.Data;
using GALREVAN.FileManagementService.Business;
using GALREVAN.FileManagementService.DB;
using GALREVAN.FileManagementService.Entities;
using Serilog;

namespace GALREVAN.UserRootFileService.Business
{
    public interface IUserRootNodeService
    {
        Task SyncUserRootNodeAsync(Guid applicationId);
        Task SyncUserRootNodeAsync(Guid applicationId, string type);

        Task SyncUserRootNodeAsync(Guid applicationId, RequestUser actor);

        Task SyncUserRootNodeAsync(Guid applicationId, string type, RequestUser actor);

        Task SyncUserRootNodeByRoleIdsAsync(Guid applicationId, List<Guid> roles);

        Task SyncUserRootNodeByRoleIdsAsync(Guid applicationId, string type, List<Guid> roles);
    }

    public class UserRootNodeService : FileMngBaseRepository<NodeEntity>, IUserRootNodeService
    {
        private readonly IRoleService _roleService;
        private readonly IUserMapRoleService _userMapRoleService;
        private readonly IUserService _userService;
        private readonly IUserNodeRepository _userNodeRepository;
        /// <summary>
        /// Used both as the user page size and as the row page size for node queries.
        /// </summary>
        private const int PageSize = 20;

        public UserRootNodeService(FileMngDataContext dbContext,
            IDbConnectionStringResolver dbConnectionStringResolver,
          IRoleService roleService,
          IUserMapRoleService userMapRoleService,
          IUserService userService,
          IUserNodeRepository userNodeRepository
          ) : base(dbContext, dbConnectionStringResolver)
        {
            _roleService = roleService;
            _userMapRoleService = userMapRoleService;
            _userService = userService;
            _userNodeRepository = userNodeRepository;
        }
        
        
        
        [DisableMultipleQueuedItemsFilter]
        public async Task SyncUserRootNodeAsync(Guid applicationId, RequestUser actor)
        {
            // An empty type means no Type filter and no ownership clause in BuildQueryExpression.
            await SyncUserRootNodeAsync(applicationId, string.Empty, actor);
        }
        
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task SyncUserRootNodeByRoleIdsAsync(Guid applicationId, List<Guid> roles)
        {
            await SyncUserRootNodeByRoleIdsAsync(applicationId, string.Empty, roles);
        }
        
        [DisableMultipleQueuedItemsFilter]
        public async Task SyncUserRootNodeAsync(Guid applicationId, string type, RequestUser actor)
        {
            var connection = GetConnection(applicationId);
            await InsertNodeUserEntity(applicationId, connection, 0, type, new List<RequestUser> { actor });
        }
        
        [DisableMultipleQueuedItemsFilter]
        public async Task SyncUserRootNodeByRoleIdsAsync(Guid applicationId, string type, List<Guid> roles)
        {
            var connection = GetConnection(applicationId);
            // Each user id is looked up one at a time to build a RequestUser. An exception here is
            // outside InsertNodeUserEntity's per-user catch, so it ends the whole call.
            var userIds = await _userMapRoleService.GetUsersByRolesAsync(applicationId, roles);
            var requestUsers = new List<RequestUser>();
            foreach (var userId in userIds)
            {
                var user = await _userService.FindAsync(applicationId, userId);
                requestUsers.Add(RequestUserUtils.CreateRequestUser(user.ApplicationId, user.Id, user.UserName));
            }
            await InsertNodeUserEntity(applicationId, connection, 0, type, requestUsers);
        }
        
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task SyncUserRootNodeAsync(Guid applicationId)
        {
            await SyncUserRootNodeAsync(applicationId, string.Empty);
        }
        
        [DisableMultipleQueuedItemsFilter]
        public virtual async Task SyncUserRootNodeAsync(Guid applicationId, string type)
        {
            var connection = GetConnection(applicationId);
            
            var query = new UserQueryModel()
            {
                ApplicationId = applicationId,
                CurrentPage = 1,
                PageSize = PageSize
            };

            // The first page is read outside the loop to learn TotalPages. An empty first page
            // ends the sync with nothing saved.
            var response = await _userService.GetPageAsync(applicationId, query);

            if (response == null || !response.Content.Any())
            {
                return;
            }

            //for user
            var users = response.Content.Select(x =>
                RequestUserUtils.CreateRequestUser(x.ApplicationId, x.Id, x.UserName));

            await InsertNodeUserEntity(applicationId, connection, 1, type, users);

            // A failure on one page is logged and the next page is tried, while a null or empty
            // page stops the loop.
            for (var currentPage = 2; currentPage <= response.TotalPages; currentPage++)
            {
                try
                {
                    query.CurrentPage = currentPage;
                    response = await _userService.GetPageAsync(applicationId, query);
                    if (response == null || !response.Content.Any())
                    {
                        break;
                    }

                    //for user
                    users = response.Content.Select(x =>
                        RequestUserUtils.CreateRequestUser(x.ApplicationId, x.Id, x.UserName));
                    await InsertNodeUserEntity(applicationId, connection, currentPage, type, users);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"SyncUserRootNode | CurrentPage:{currentPage} | ApplicationId: {applicationId}");
                }
            }
        }
        
        /// <summary>
        /// Each user is handled in its own try block, so one failing user is logged and the rest
        /// are still saved. currentPage is used only in the log text.
        /// </summary>
        protected virtual async Task InsertNodeUserEntity(Guid applicationId, IDbConnection connection, int currentPage, string type, IEnumerable<RequestUser> users)
        {
            foreach (var user in users)
            {
                try
                {
                    var rootNodeIds = await BuildRootNodeIdsByRoles(applicationId, connection, type, user);
                    
                    var nodeUser = new NodeUserEntity
                    {
                        ApplicationId = applicationId,
                        RootNodeIdList = rootNodeIds.Distinct().ToList(),
                        UserId = user.UserId
                    };
                    await _userNodeRepository.SaveAsync(applicationId, nodeUser);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, $"SyncUserRootNode | CurrentPage:{currentPage} | ApplicationId: {applicationId}");
                }
            }
        }

        /// <summary>
        /// Gets the user's roles, then reads every node id that passes the access filter in pages
        /// of PageSize, counting the rows first to know how many pages to request.
        /// </summary>
        protected virtual async Task<List<Guid>> BuildRootNodeIdsByRoles(Guid applicationId, IDbConnection connection, string type, RequestUser user)
        {
            var rootNodeIds = new List<Guid>();
            var roles = await _roleService.ListRolesOfAnUserAsync(applicationId, user);

            var conditionParameters = new Dictionary<string, object>();

            // BuildQueryExpression fills conditionParameters, which then serve both the count
            // query and every page query.
            var condition = BuildQueryExpression(applicationId, roles, type, conditionParameters, user);

            // The filter uses AliasNode and AliasAcl placeholders and is applied twice: as F1/A1
            // for the candidate node and as F2/A2 for its parent. A node is kept if it matches and
            // either has no parent or its parent does not match, so only the highest accessible
            // node of each branch is returned. The outer LEFT JOIN keeps nodes that have no ACL
            // rows, so ownership alone can match. The inner JOIN needs an ACL row before the
            // parent counts. GROUP BY merges a node's several ACL rows into one.
            var sqlPiece = $@"
FROM 
    [{NodeEntityTableName}] F1 LEFT JOIN 
    [{AclItemEntityTableName}] AS A1
        ON F1.[ApplicationId] = A1.[ApplicationId] AND
           F1.[Id] = A1.[NodeId]
WHERE 
    {condition.Replace("AliasAcl", "A1").Replace("AliasNode", "F1")} AND 
    ([ParentId] IS NULL OR 
    NOT EXISTS
        (SELECT F2.[Id] 
         FROM 
            [{NodeEntityTableName}] AS F2 JOIN 
            [{AclItemEntityTableName}] AS A2
                ON F2.[ApplicationId] = A2.[ApplicationId] AND
                   F2.[Id] = A2.[NodeId]
         WHERE 
            {condition.Replace("AliasAcl", "A2").Replace("AliasNode", "F2")} AND 
            F1.[ParentId] = F2.[Id]))
GROUP BY F1.[Id],F1.[ApplicationId]
";

            // get total records
            var sqlCount = $"SELECT COUNT(1) FROM (SELECT F1.[Id] {sqlPiece}) AS a";
            // The count wraps the same grouped select, so it counts distinct nodes, not ACL rows.
            var totalRecords = await connection.ExecuteScalarAsync<int>(sqlCount, conditionParameters);

            // ROW_NUMBER ordered by Id gives each page a stable, non-overlapping slice between
            // @start and @end.
            sqlPiece = $"SELECT ROW_NUMBER() OVER(ORDER BY F1.[Id] ASC ) AS ROWNUMBER, F1.[Id],F1.[ApplicationId] {sqlPiece}";
            sqlPiece = $@"
SELECT [Id], [ApplicationId]
FROM 
    ({sqlPiece}) n 
WHERE [ROWNUMBER] >= @start AND [ROWNUMBER] <= @end
        ";
            // For example, 45 matching nodes give 45 / 20 = 2.25, rounded up to 3 pages. Zero
            // nodes give zero pages and an empty list.
            var totalPages = Math.Ceiling((double)totalRecords / PageSize);

            for (int currentPage = 1; currentPage <= totalPages; currentPage++)
            {
                // TryAdd keeps an existing value, so the previous page's bounds must be removed
                // first or every page would repeat page 1.
                conditionParameters.Remove("@start");
                conditionParameters.Remove("@end");
                // For page 2 this gives rows 21 to 40. The bounds are compared against
                // ROW_NUMBER, which counts from 1.
                var end = currentPage * PageSize;
                var start = end - PageSize + 1;
                conditionParameters.TryAdd("@start", start);
                conditionParameters.TryAdd("@end", end);
                

                var data = await connection.QueryAsync<BaseIdEntity>(sqlPiece, conditionParameters);
                // A null result ends paging and returns the ids gathered so far.
                if (data == null)
                {
                    return rootNodeIds;
                }
                rootNodeIds.AddRange(data.Select(x => x.Id));
            }

            return rootNodeIds;
        }

        private string BuildQueryExpression(Guid applicationId, IEnumerable<RoleModel> roles, string type, Dictionary<string, object> conditionParameters, RequestUser user)
        {
            // The user id is passed as a string and matched against both OwnerId and the ACL
            // ObjectId. The user name is matched as the ACL ObjectCode.
            conditionParameters.TryAdd("@applicationId", applicationId);
            conditionParameters.TryAdd("@userId", user.UserId.ToString());
            conditionParameters.TryAdd("@aclObjectCode", user.UserName);
            
            // Every node must belong to the application, must not have NodeType 'file-map' and
            // must not be deleted.
            var condition = "AliasNode.[ApplicationId] = @applicationId AND AliasNode.[NodeType] <> 'file-map' AND " +
                            "AliasNode.[IsDeleted] = 0 ";

            var accessCondition = string.Empty;
            // Ownership grants access only when a type is given.
            if (!string.IsNullOrEmpty(type))
            {
                accessCondition = "(AliasNode.[OwnerId] = @userId) OR ";
            }
            accessCondition += "(AliasAcl.[ObjectId] = @userId  AND AliasAcl.[ObjectCode] = @aclObjectCode)";


            // Each role adds its own OR clause with numbered parameters, so two roles give
            // @roleId0/@roleCode0 and @roleId1/@roleCode1. Add would throw on a duplicate key, but
            // each index is used once and the dictionary is created fresh for each call to
            // BuildRootNodeIdsByRoles.
            for (var i = 0; i < roles.Count(); i++)
            {
                accessCondition += $"OR (AliasAcl.[ObjectId] = @roleId{i} AND " +
                                   $"AliasAcl.[ObjectCode] = @roleCode{i})";
                conditionParameters.Add($"@roleCode{i}", roles.ElementAt(i).Code);
                conditionParameters.Add($"@roleId{i}", roles.ElementAt(i).Id.ToString());
            }

            if (!string.IsNullOrEmpty(type))
            {
                condition += " AND AliasNode.[Type] = @type ";
                conditionParameters.Add("@type", type);
            }

            // The access alternatives are wrapped in parentheses so their ORs cannot bypass the
            // application, deletion and type filters joined by AND.
            condition = condition + $" AND ({accessCondition})";

            return condition;
        }

    }
}

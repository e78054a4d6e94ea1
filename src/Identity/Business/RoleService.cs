/*
 * Lists the roles a user holds in one application. It joins the user-to-role map with the roles
 * table and returns each role's id and code.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.DB;
using GALREVAN.Identity.Models.Models;

namespace GALREVAN.Identity.Business
{
    public interface IRoleService
    {
        Task<List<RoleModel>> ListRolesOfAnUserAsync(Guid applicationId, RequestUser user);
    }

    public class RoleService : IRoleService
    {
        private readonly UsersManagementDataContext _dbContext;

        public RoleService(UsersManagementDataContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<List<RoleModel>> ListRolesOfAnUserAsync(Guid applicationId, RequestUser user)
        {
            // The join runs in the database. A user with no mappings gets an empty list, and a map
            // row whose role does not exist is dropped by the inner join. The applicationId
            // parameter, not user.ApplicationId, limits the rows, and only user.UserId is read
            // from the user.
            return (from map in _dbContext.UserMapRoles
                    join role in _dbContext.Roles on map.RoleId equals role.Id
                    where map.ApplicationId == applicationId && map.UserId == user.UserId
                    select new RoleModel { Id = role.Id, Code = role.Code }).ToListAsync();
        }
    }
}

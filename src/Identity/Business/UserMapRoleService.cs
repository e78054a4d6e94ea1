/*
 * Finds the distinct users that hold any of the given roles within one application.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Identity.DB;

namespace GALREVAN.Identity.Business
{
    public interface IUserMapRoleService
    {
        Task<List<Guid>> GetUsersByRolesAsync(Guid applicationId, List<Guid> roles);
    }

    public class UserMapRoleService : IUserMapRoleService
    {
        private readonly UsersManagementDataContext _dbContext;

        public UserMapRoleService(UsersManagementDataContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<List<Guid>> GetUsersByRolesAsync(Guid applicationId, List<Guid> roles)
        {
            // roles.Contains is sent to the database as a list of values. Distinct returns a user
            // who holds two of the roles only once, and an empty roles list returns no users.
            return _dbContext.UserMapRoles
                .Where(x => x.ApplicationId == applicationId && roles.Contains(x.RoleId))
                .Select(x => x.UserId)
                .Distinct()
                .ToListAsync();
        }
    }
}

/*
 * Reads users of one application from the user database. GetPageAsync returns a page ordered by
 * user name along with the page count, and FindAsync loads a single user by id.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Models;
using GALREVAN.Identity.DB;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Models.UserModels;

namespace GALREVAN.Identity.Business
{
    public interface IUserService
    {
        Task<PagingResponse<UserEntity>> GetPageAsync(Guid applicationId, UserQueryModel query);
        Task<UserEntity> FindAsync(Guid applicationId, Guid userId);
    }

    public class UserService : IUserService
    {
        private readonly UsersManagementDataContext _dbContext;

        public UserService(UsersManagementDataContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns page CurrentPage (counted from 1) of the application's users, ordered by user name.
        /// </summary>
        public async Task<PagingResponse<UserEntity>> GetPageAsync(Guid applicationId, UserQueryModel query)
        {
            // The count and the page are both built from this one filtered query and run as two
            // separate database calls.
            var users = _dbContext.Users.Where(x => x.ApplicationId == applicationId);
            // The count is taken before paging, so TotalPages covers all of the application's
            // users.
            var total = await users.CountAsync();
            // For example, CurrentPage 2 with PageSize 20 skips 20 rows and returns rows 21 to 40.
            // With 21 users in total, TotalPages is ceiling(21 / 20) = 2.
            return new PagingResponse<UserEntity>
            {
                Content = await users.OrderBy(x => x.UserName)
                    .Skip((query.CurrentPage - 1) * query.PageSize)
                    .Take(query.PageSize)
                    .ToListAsync(),
                TotalPages = (int)Math.Ceiling((double)total / query.PageSize)
            };
        }

        public Task<UserEntity> FindAsync(Guid applicationId, Guid userId)
        {
            // FirstAsync throws InvalidOperationException when no user matches, so callers never
            // receive null.
            return _dbContext.Users.FirstAsync(x => x.ApplicationId == applicationId && x.Id == userId);
        }
    }
}

/*
 * Stores one list of root node ids per application and user. SaveAsync looks up the existing row,
 * inserts the given entity when there is none or overwrites the list of the found row, and then
 * saves at once.
 */
using Microsoft.EntityFrameworkCore;
using GALREVAN.FileManagementService.DB;
using GALREVAN.FileManagementService.Entities;

namespace GALREVAN.FileManagementService.Business
{
    public interface IUserNodeRepository
    {
        Task SaveAsync(Guid applicationId, NodeUserEntity nodeUser);
    }

    public class UserNodeRepository : IUserNodeRepository
    {
        private readonly FileMngDataContext _dbContext;

        public UserNodeRepository(FileMngDataContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Keeps one row per application and user: a later save replaces the row's list.
        /// </summary>
        public async Task SaveAsync(Guid applicationId, NodeUserEntity nodeUser)
        {
            // The lookup uses only the application and the user, so the Id of the incoming entity
            // plays no part in matching.
            var row = await _dbContext.NodeUsers.FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.UserId == nodeUser.UserId);
            if (row == null)
            {
                // The caller's ApplicationId is overwritten, so a new row always belongs to the
                // application passed in.
                nodeUser.ApplicationId = applicationId;
                _dbContext.NodeUsers.Add(nodeUser);
            }
            else
            {
                // The list is replaced, not merged: a later save with fewer ids drops the ones
                // that are missing.
                row.RootNodeIdList = nodeUser.RootNodeIdList;
            }
            await _dbContext.SaveChangesAsync();
        }
    }
}

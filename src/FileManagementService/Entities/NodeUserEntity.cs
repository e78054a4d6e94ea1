/*
 * One row per application and user, holding that user's root node ids.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.FileManagementService.Entities
{
    public class NodeUserEntity : BaseIdEntity
    {
        public Guid UserId { get; set; }
        public List<Guid> RootNodeIdList { get; set; } = new List<Guid>();
    }
}

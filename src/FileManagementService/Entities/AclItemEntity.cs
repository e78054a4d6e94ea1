/*
 * One access entry on a node. ObjectId holds a user or role id as text, and ObjectCode holds that
 * user's name or that role's code.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.FileManagementService.Entities
{
    public class AclItemEntity : BaseIdEntity
    {
        public Guid NodeId { get; set; }
        public string ObjectId { get; set; } = string.Empty;
        public string ObjectCode { get; set; } = string.Empty;
    }
}

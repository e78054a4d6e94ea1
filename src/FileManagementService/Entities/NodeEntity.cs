/*
 * A tree node. A null ParentId marks a top-level node, IsDeleted marks a soft delete, and OwnerId
 * holds a user id as text.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.FileManagementService.Entities
{
    public class NodeEntity : BaseIdEntity
    {
        public Guid? ParentId { get; set; }
        public string NodeType { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string OwnerId { get; set; } = string.Empty;
        public bool IsDeleted { get; set; }
    }
}

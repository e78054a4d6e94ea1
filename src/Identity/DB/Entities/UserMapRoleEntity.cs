/*
 * Links one user to one role; a user can have several such rows.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.Identity.DB.Entities
{
    public class UserMapRoleEntity : BaseIdEntity
    {
        public Guid UserId { get; set; }
        public Guid RoleId { get; set; }
    }
}

/*
 * A role in an application, identified by its code.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.Identity.DB.Entities
{
    public class RoleEntity : BaseIdEntity
    {
        public string Code { get; set; } = string.Empty;
    }
}

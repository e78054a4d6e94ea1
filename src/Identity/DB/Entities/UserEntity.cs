/*
 * A user in an application; UserName decides the page order.
 */
using GALREVAN.Framework.Entities;

namespace GALREVAN.Identity.DB.Entities
{
    public class UserEntity : BaseIdEntity
    {
        public string UserName { get; set; } = string.Empty;
    }
}

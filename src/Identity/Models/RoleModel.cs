/*
 * The id and code of a role as it is handed back to callers.
 */
namespace GALREVAN.Identity.Models.Models
{
    public class RoleModel
    {
        public Guid Id { get; set; }
        public string Code { get; set; } = string.Empty;
    }
}

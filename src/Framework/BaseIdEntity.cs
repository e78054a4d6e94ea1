/*
 * Gives every entity here an Id key and the ApplicationId that scopes it.
 */
namespace GALREVAN.Framework.Entities
{
    public class BaseIdEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
    }
}

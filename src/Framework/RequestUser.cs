/*
 * Holds the application, id and name of the user a call runs for.
 */
namespace GALREVAN.Framework.Common
{
    public class RequestUser
    {
        public Guid ApplicationId { get; set; }
        public Guid UserId { get; set; }
        public string UserName { get; set; } = string.Empty;
    }
}

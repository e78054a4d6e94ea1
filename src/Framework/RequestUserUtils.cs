/*
 * Builds a RequestUser from an application id, a user id and a name. The tests use it to turn a
 * seeded user into the acting user.
 */
namespace GALREVAN.Framework.Common.Extensions
{
    public static class RequestUserUtils
    {
        public static RequestUser CreateRequestUser(Guid applicationId, Guid userId, string userName)
        {
            return new RequestUser { ApplicationId = applicationId, UserId = userId, UserName = userName };
        }
    }
}

/*
 * Declares an interface with no members and a class that implements it.
 */
namespace GALREVAN.Identity.Business.Services
{
    public interface IUserAppService
    {
    }

    public class UserAppService : IUserAppService
    {
    }
}

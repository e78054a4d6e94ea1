/*
 * Declares an interface with no members and a class that implements it.
 */
namespace GALREVAN.Identity.Business.AspNetUserLogins
{
    public interface IAspNetUserLoginRepository
    {
    }

    public class AspNetUserLoginRepository : IAspNetUserLoginRepository
    {
    }
}

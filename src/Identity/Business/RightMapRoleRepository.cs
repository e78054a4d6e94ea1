/*
 * Declares an interface with no members and a class that implements it.
 */
namespace GALREVAN.Identity.Business
{
    public interface IRightMapRoleRepository
    {
    }

    public class RightMapRoleRepository : IRightMapRoleRepository
    {
    }
}

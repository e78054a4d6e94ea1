/*
 * Declares an interface with no members and a class that implements it.
 */
namespace GALREVAN.Identity.Business
{
    public interface IRightRepository
    {
    }

    public class RightRepository : IRightRepository
    {
    }
}

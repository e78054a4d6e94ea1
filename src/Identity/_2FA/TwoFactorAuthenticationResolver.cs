/*
 * Declares an interface with no members and a class that implements it.
 */
namespace GALREVAN.Identity._2FA
{
    public interface ITwoFactorAuthenticationResolver
    {
    }

    public class TwoFactorAuthenticationResolver : ITwoFactorAuthenticationResolver
    {
    }
}

/*
 * Role codes with fixed meaning; holding Guest makes an identity able to expire.
 */
namespace WelmeLio.Core.Identity.Client.Constant
{
    public class SystemRoles
    {
        public const string Guest = "Guest";
    }
}

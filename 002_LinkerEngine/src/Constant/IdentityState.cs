/*
 * States of the user's identity, from no user through login and refresh to authenticated.
 */
namespace Linker.Engine.Constant
{
    public enum IdentityState
    {
		NoUser,
		NeedLogin,
		NeedRefresh,
		Authenticated
    }
}

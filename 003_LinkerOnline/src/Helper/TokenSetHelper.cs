/*
 * Extension checks on a TokenSet that also work on a null reference, since extension methods are
 * static calls and never dereference the receiver to be invoked.
 */
using Linker.Online.Model.Authentication;

namespace Linker.Online.Helper
{
    public static class TokenSetHelper
    {
        public static bool HasIdentity(this TokenSet tokenSet)
        {
            if (tokenSet.IsNullOrEmpty()) return false;

            return !string.IsNullOrEmpty(tokenSet.Identity);
        }

        public static bool IsNullOrEmpty(this TokenSet tokenSet)
        {
            if (tokenSet == null) return true;

            // A set holding only a refresh token is not empty, yet HasIdentity still returns false
            // for it.
            if (string.IsNullOrEmpty(tokenSet.Identity) && string.IsNullOrEmpty(tokenSet.Refresh)) return true;

            return false;
        }
    }
}

/*
 * Exception with a fixed message for an identity whose lifetime has passed.
 */
using System;

namespace WelmeLio.Core.Identity.Client.Errors.Forbidden
{
    public class IdentityExpiredException : ApplicationException
    {
        public IdentityExpiredException()
            : base("Identity expired") { }
    }
}

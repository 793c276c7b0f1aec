/*
 * Exception with a fixed message for an identity that failed validation.
 */
using System;

namespace WelmeLio.Core.Identity.Client.Errors.Forbidden
{
    public class IdentityInvalidException : ApplicationException
    {
        public IdentityInvalidException()
            : base("Identity is not valid") { }
    }
}

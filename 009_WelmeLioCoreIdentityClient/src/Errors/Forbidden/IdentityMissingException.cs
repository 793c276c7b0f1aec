/*
 * Exception with a fixed message for when no identity is present.
 */
using System;

namespace WelmeLio.Core.Identity.Client.Errors.Forbidden
{
    public class IdentityMissingException : ApplicationException
    {
        public IdentityMissingException()
            : base("Identity is missing") { }
    }
}

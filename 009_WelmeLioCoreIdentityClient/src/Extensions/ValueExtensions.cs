/*
 * Parses a string into a Guid, returning Guid.Empty for null, empty or unparseable input instead
 * of throwing.
 */
using System;
using System.Security.Cryptography;

namespace WelmeLio.Core.Identity.Client.Extensions
{
    public static class ValueExtensions
    {
        public static Guid AsGuid(this String value)
        {
            Guid guidReturn;

            if (!String.IsNullOrEmpty(value))
            {
                if (Guid.TryParse(value, out guidReturn)) return guidReturn;
            }

            return Guid.Empty;
        }
    }
}

/*
 * Read-only claim access: enumeration of name/value pairs, raw lookup, typed conversion with a
 * default, and a presence check.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Identity.Client.Interface
{
    public interface IClaimCollectionReaonly : IEnumerable<KeyValuePair<string, string>>, IEnumerable
    {
        String this[String valueName] { get; }

        T GetValue<T>(String valueName, T tDefault = default(T));

        Boolean HaveValue(String valueName);
    }
}

/*
 * Read-only role set with a count, a single-role test, and any/all tests over role lists.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Identity.Client.Interface
{
    public interface IRoleCollectionReadonly : IEnumerable<String>
    {
        Int32 Count { get; }

        Boolean Test(String roleCode);

        Boolean TestAny(IEnumerable<String> enumRoles);

        Boolean TestAll(IEnumerable<String> enumRoles);
    }
}

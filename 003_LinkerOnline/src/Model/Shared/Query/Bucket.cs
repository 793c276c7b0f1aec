/*
 * Bucket query result with a Guid ID, a name, role strings and a link count.
 */
using Linker.Online.Model.Shared.Common;
using System;

namespace Linker.Online.Model.Shared.Query
{
    public class Bucket : BaseQuery<Guid>
    {
        public string Name { get; set; }
        public string[] Roles { get; set; }
        public int LinkCount { get; set; }
    }
}

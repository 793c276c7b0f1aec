// Part of the stand-in for the online service (see Program.cs): a bucket kept in memory.
using System;
using System.Collections.Generic;
using Linker.Online.Model.Shared.User;

namespace Linker.OnlineService
{
    /// <summary>
    /// A bucket with its owner and the users it is shared with.
    /// </summary>
    public class BucketEntry
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public List<LynxUserShare> Shares { get; set; } = new List<LynxUserShare>();
    }
}

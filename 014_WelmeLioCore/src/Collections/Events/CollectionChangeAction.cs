using System;

namespace WelmeLio.Core.Collections.Events
{
    /// <summary>
    /// What changed in a collection; flags, so handlers can test for several at once.
    /// </summary>
    [Flags]
    public enum CollectionChangeAction
    {
        /// <summary>An item was added; it sits at the reported index.</summary>
        Add = 0x01,
        /// <summary>An item is about to be removed; it still sits at the reported index.</summary>
        Remove = 0x02,
        /// <summary>The item at the reported index changed.</summary>
        Update = 0x04,
        /// <summary>An item moved within the collection.</summary>
        Move = 0x08,
        /// <summary>An item moved from the first reported index to the second.</summary>
        MoveTo = 0x10,
        /// <summary>The collection was emptied.</summary>
        Clear = 0x20
    }
}

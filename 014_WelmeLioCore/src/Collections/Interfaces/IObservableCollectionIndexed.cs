using System;
using System.Collections.Generic;
using WelmeLio.Core.Common.EventArgs;

namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>
    /// A collection in index order that reports each change with the position it happened at
    /// </summary>
    public interface IObservableCollectionIndexed<T> : IEnumerable<T>
    {
        /// <summary>
        /// Raised for each add, removal, update, move and clear
        /// </summary>
        event Action<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;
    }
}

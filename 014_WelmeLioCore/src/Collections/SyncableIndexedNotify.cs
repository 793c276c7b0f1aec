using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common.EventArgs;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// A list in the order its items are put in. Derived collections learn of each change
    /// through OnCollectionChanged: an add after the item is in place, a removal while the item
    /// is still at its index, and a move (MoveTo, from and to index) after it happened.
    /// </summary>
    public class SyncableIndexedNotify<T> : IEnumerable<T>, ICollection<T>, IObservableCollectionIndexed<T>
    {
        #region Fields
        private readonly List<T> _lstItems = new List<T>();
        private int _intChangeCount;
        #endregion

        #region Events
        /// <summary>
        /// Raised for each change with the item concerned: an add once it is in place, a removal
        /// while it still is, a move once it has moved.
        /// </summary>
        public event Action<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Items held.
        /// </summary>
        public int Count
        {
            get { return _lstItems.Count; }
        }

        /// <summary>
        /// The item at a position.
        /// </summary>
        public T this[int intIndex]
        {
            get { return _lstItems[intIndex]; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Position of the item, or -1 when it is not held.
        /// </summary>
        public int IndexOf(T item)
        {
            return _lstItems.IndexOf(item);
        }

        /// <summary>
        /// Appends the item.
        /// </summary>
        public void Add(T item)
        {
            Insert(_lstItems.Count, item);
        }

        /// <summary>
        /// Inserts the item at a position.
        /// </summary>
        public void Insert(int intIndex, T item)
        {
            _lstItems.Insert(intIndex, item);
            OnCollectionChanged(CollectionChangeAction.Add, intIndex);
        }

        /// <summary>
        /// Removes the item at a position, reporting the removal first.
        /// </summary>
        public void RemoveAt(int intIndex)
        {
            OnCollectionChanged(CollectionChangeAction.Remove, intIndex);
            _lstItems.RemoveAt(intIndex);
        }

        /// <summary>
        /// Moves the item at a position by an offset (negative moves it up), kept within the
        /// list; e.g. index 2 offset 3 puts it at 5.
        /// </summary>
        public void MoveItem(int intIndex, int intOffset)
        {
            int intTarget = Math.Max(0, Math.Min(_lstItems.Count - 1, intIndex + intOffset));
            if (intTarget == intIndex)
                return;

            T item = _lstItems[intIndex];
            _lstItems.RemoveAt(intIndex);
            _lstItems.Insert(intTarget, item);
            OnCollectionChanged(CollectionChangeAction.MoveTo, intIndex, intTarget);
        }

        /// <summary>
        /// Enumerates the items in order.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region ICollection
        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        /// <summary>
        /// Removes the items one by one from the end, each reported as a removal.
        /// </summary>
        void ICollection<T>.Clear()
        {
            for (int intIndex = _lstItems.Count - 1; intIndex >= 0; intIndex--)
                RemoveAt(intIndex);
        }

        bool ICollection<T>.Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            _lstItems.CopyTo(array, arrayIndex);
        }

        bool ICollection<T>.Remove(T item)
        {
            int intIndex = IndexOf(item);
            if (intIndex < 0)
                return false;
            RemoveAt(intIndex);
            return true;
        }
        #endregion

        #region Protected
        /// <summary>
        /// Reports a change at an index; the base counts it.
        /// </summary>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            _intChangeCount++;
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intIndex >= 0 && intIndex < _lstItems.Count ? _lstItems[intIndex] : default(T)));
        }

        /// <summary>
        /// Reports a change between two indexes, such as a move; the base counts it.
        /// </summary>
        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            _intChangeCount++;
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(changeAction, intIndex, intOtherIndex, _lstItems[intOtherIndex]));
        }

        /// <summary>
        /// Returns the changes counted since the last reset and starts counting again.
        /// </summary>
        protected int ChangeCountReset()
        {
            int intChanges = _intChangeCount;
            _intChangeCount = 0;
            return intChanges;
        }
        #endregion
    }
}

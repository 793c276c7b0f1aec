using System.Collections;
using System.Collections.Generic;
using System;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common.EventArgs;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// A list kept in comparer order that holds each item once. Derived collections learn of
    /// each change through OnCollectionChanged: an add after the item is in place, a removal
    /// while the item is still at its index.
    /// </summary>
    public class SyncableSorted<T> : IEnumerable<T>, ICollection<T>, IObservableCollectionIndexed<T>
    {
        #region Fields
        private readonly List<T> _lstItems = new List<T>();
        private readonly IComparer<T> _comparer;
        private int _intChangeCount;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty list in the default order of T.
        /// </summary>
        public SyncableSorted() : this(Comparer<T>.Default)
        {
        }

        /// <summary>
        /// Creates an empty list in the comparer's order.
        /// </summary>
        public SyncableSorted(IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>
        /// Creates a list holding the items of another, without reporting them as changes.
        /// </summary>
        public SyncableSorted(IEnumerable<T> enumCopy, IComparer<T> comparer) : this(comparer)
        {
            foreach (T item in enumCopy)
            {
                int intIndex = _lstItems.BinarySearch(item, _comparer);
                if (intIndex < 0)
                    _lstItems.Insert(~intIndex, item);
            }
        }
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
        /// The item at a position in sort order.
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
            int intIndex = _lstItems.BinarySearch(item, _comparer);
            return intIndex < 0 ? -1 : intIndex;
        }

        /// <summary>
        /// Inserts the item at its sort position; false when an equal item is already held.
        /// </summary>
        public bool Add(T item)
        {
            int intIndex = _lstItems.BinarySearch(item, _comparer);
            if (intIndex >= 0)
                return false;

            intIndex = ~intIndex;
            _lstItems.Insert(intIndex, item);
            OnCollectionChanged(CollectionChangeAction.Add, intIndex);
            return true;
        }

        /// <summary>
        /// Inserts each item not already held; returns how many were added.
        /// </summary>
        public int Add(IEnumerable<T> enumItems)
        {
            int intAdded = 0;
            foreach (T item in enumItems)
            {
                if (Add(item))
                    intAdded++;
            }
            return intAdded;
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
        /// Adds the item, or puts it in place of the equal item held (reported as an update).
        /// </summary>
        public void AddReplace(T item)
        {
            int intIndex = _lstItems.BinarySearch(item, _comparer);
            if (intIndex < 0)
            {
                Add(item);
                return;
            }
            _lstItems[intIndex] = item;
            OnCollectionChanged(CollectionChangeAction.Update, intIndex);
        }

        /// <summary>
        /// Removes the item equal to this one; false when none is held.
        /// </summary>
        public bool Remove(T item)
        {
            int intIndex = IndexOf(item);
            if (intIndex < 0)
                return false;
            RemoveAt(intIndex);
            return true;
        }

        /// <summary>
        /// Removes the items one by one from the end, each reported as a removal.
        /// </summary>
        public void Clear()
        {
            for (int intIndex = _lstItems.Count - 1; intIndex >= 0; intIndex--)
                RemoveAt(intIndex);
        }

        /// <summary>
        /// True when both hold the same items under this list's comparer.
        /// </summary>
        public bool SetEquals(IEnumerable<T> enumOther)
        {
            int intCount = 0;
            foreach (T item in enumOther)
            {
                if (IndexOf(item) < 0)
                    return false;
                intCount++;
            }
            return intCount == _lstItems.Count;
        }

        /// <summary>
        /// Enumerates the items in sort order.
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

        void ICollection<T>.Clear()
        {
            Clear();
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
            return Remove(item);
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

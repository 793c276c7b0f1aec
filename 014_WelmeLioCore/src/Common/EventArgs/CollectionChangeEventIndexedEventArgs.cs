using WelmeLio.Core.Collections.Events;

namespace WelmeLio.Core.Common.EventArgs
{
    /// <summary>
    /// One change of an indexed collection: what happened, where, and to which item. A move
    /// reports the old position as Index and the new one as OtherIndex
    /// </summary>
    public class CollectionChangeEventIndexedEventArgs<T> : System.EventArgs
    {
        #region Fields

        private readonly CollectionChangeAction _changeAction;
        private readonly int _intIndex;
        private readonly int _intOtherIndex;
        private readonly T _item;

        #endregion

        #region Constructors

        /// <summary>
        /// A change at one position (OtherIndex is -1)
        /// </summary>
        public CollectionChangeEventIndexedEventArgs(CollectionChangeAction changeAction, int intIndex, T item)
            : this(changeAction, intIndex, -1, item)
        {
        }

        /// <summary>
        /// A change between two positions
        /// </summary>
        public CollectionChangeEventIndexedEventArgs(CollectionChangeAction changeAction, int intIndex, int intOtherIndex, T item)
        {
            _changeAction = changeAction;
            _intIndex = intIndex;
            _intOtherIndex = intOtherIndex;
            _item = item;
        }

        #endregion

        #region Properties

        /// <summary>
        /// What happened
        /// </summary>
        public CollectionChangeAction ChangeAction => _changeAction;

        /// <summary>
        /// Position of the item (for a move, where it was)
        /// </summary>
        public int Index => _intIndex;

        /// <summary>
        /// For a move, where the item went; otherwise -1
        /// </summary>
        public int OtherIndex => _intOtherIndex;

        /// <summary>
        /// The item concerned (default for a clear)
        /// </summary>
        public T Item => _item;

        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// A keyed item collection whose items carry a Name: found and added by name, and watched for
    /// edits, which OnEntryEdited sorts into changes (raising EntryEdited) or not
    /// </summary>
    public abstract class NamedItemCollection<TKey, T> : ListItemCollection<TKey, T>
        where T : class, IListItem<TKey>, INotifyPropertyChanged
    {
        #region Fields

        private static readonly PropertyInfo s_propertyName = typeof(T).GetProperty("Name");

        #endregion

        #region Events

        /// <summary>
        /// Raised when an item's edit counts as a change; the string is the property name
        /// </summary>
        public event Action<T, string> EntryEdited;

        #endregion

        #region Properties

        /// <summary>
        /// The item with this name (ignoring case), or null
        /// </summary>
        public T this[string strName] =>
            this.FirstOrDefault(o => string.Equals(s_propertyName?.GetValue(o) as string, strName, StringComparison.OrdinalIgnoreCase));

        #endregion

        #region Methods

        /// <summary>
        /// The item with this name, created by CreateItem and added when missing
        /// </summary>
        public T Add(string strName)
        {
            T item = this[strName];
            if (item == null)
            {
                item = CreateItem(strName);
                Add(item);
            }
            return item;
        }

        /// <summary>
        /// Makes a new item with the name
        /// </summary>
        protected abstract T CreateItem(string strName);

        /// <summary>
        /// Tells whether an edit of the property counts as a change
        /// </summary>
        protected virtual bool OnEntryEdited(T item, string strChangedProperty)
        {
            return true;
        }

        protected override void OnItemAdded(T item)
        {
            item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void OnItemRemoved(T item)
        {
            item.PropertyChanged -= Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T item = (T)sender;
            if (OnEntryEdited(item, e.PropertyName))
            {
                EntryEdited?.Invoke(item, e.PropertyName);
            }
        }

        #endregion
    }
}

using System;
using System.Linq;
using System.Reflection;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// A keyed item collection whose items carry a Name, found by name; CreateItem and OnEntryEdited
    /// are the hooks its subclasses fill
    /// </summary>
    public abstract class NamedItemCollection<TKey, T> : ListItemCollection<TKey, T>
        where T : class, IListItem<TKey>
    {
        #region Fields

        private static readonly PropertyInfo s_propertyName = typeof(T).GetProperty("Name");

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

        #endregion
    }
}

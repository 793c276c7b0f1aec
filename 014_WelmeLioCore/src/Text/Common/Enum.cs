using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// The values of an enumeration as lists to choose from
    /// </summary>
    public static class Enum<T>
    {
        #region Public Methods

        /// <summary>
        /// Every value in declaration order, shown by its [Description] or else its name
        /// </summary>
        public static List<ListEntry<T>> GetDisplayList()
        {
            List<ListEntry<T>> lstEntries = new List<ListEntry<T>>();
            foreach (FieldInfo fiValue in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute daText = fiValue.GetCustomAttribute<DescriptionAttribute>();
                lstEntries.Add(new ListEntry<T>((T)fiValue.GetValue(null), daText != null ? daText.Description : fiValue.Name));
            }
            return lstEntries;
        }

        /// <summary>
        /// The list headed by an entry strAllText standing for no choice (its value is the default)
        /// </summary>
        public static List<ListEntry<T>> GetDisplayList(string strAllText)
        {
            List<ListEntry<T>> lstEntries = GetDisplayList();
            lstEntries.Insert(0, new ListEntry<T>(default(T), strAllText));
            return lstEntries;
        }

        #endregion
    }
}

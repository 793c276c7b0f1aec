using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Building dictionaries from sequences.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A dictionary of the items by key where the first item of each key is kept and every
        /// later item of that key is merged into it: actMerge(from later item, to kept item).
        /// </summary>
        public static Dictionary<TKey, T> ToDictionaryMerge<TKey, T>(this IEnumerable<T> enumItems, Func<T, TKey> funcKey, Action<T, T> actMerge)
        {
            Dictionary<TKey, T> dictItems = new Dictionary<TKey, T>();
            foreach (T item in enumItems)
            {
                TKey key = funcKey(item);
                T itemKept;
                if (dictItems.TryGetValue(key, out itemKept))
                    actMerge(item, itemKept);
                else
                    dictItems.Add(key, item);
            }
            return dictItems;
        }
    }
}

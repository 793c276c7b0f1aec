using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Extensions
{
    /// <summary>
    /// Helpers over sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumItems, Action<T> actItem)
        {
            foreach (T item in enumItems)
                actItem(item);
        }
    }
}

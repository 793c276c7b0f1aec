using System.Collections.Generic;

namespace Linker.Storage.Persistence.Helper
{
    /// <summary>
    /// Helpers on collections
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// Splits the items into consecutive parts of at most intSize items, keeping their order
        /// (used to keep IN lists below the parameter limit)
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> enumItems, int intSize)
        {
            List<T> listPart = new List<T>(intSize);
            foreach (T item in enumItems)
            {
                listPart.Add(item);
                if (listPart.Count == intSize)
                {
                    yield return listPart;
                    listPart = new List<T>(intSize);
                }
            }
            if (listPart.Count > 0)
            {
                yield return listPart;
            }
        }
    }
}

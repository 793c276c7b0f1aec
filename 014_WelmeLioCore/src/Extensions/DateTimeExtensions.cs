using System;

namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Comparisons of times that may be unset
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Orders two times, an unset time before any set one: less than 0 when dtFirst is earlier,
        /// 0 when equal, greater than 0 when later
        /// </summary>
        public static int Compare(this DateTime? dtFirst, DateTime? dtSecond)
        {
            return Nullable.Compare(dtFirst, dtSecond);
        }
    }
}

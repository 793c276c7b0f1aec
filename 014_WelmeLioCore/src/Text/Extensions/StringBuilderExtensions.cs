using System;
using System.Text;

namespace WelmeLio.Core.Text.Extensions
{
    /// <summary>
    /// Helpers on StringBuilder
    /// </summary>
    public static class StringBuilderExtensions
    {
        #region Methods

        /// <summary>
        /// Removes trailing characters while fnMatch holds for them
        /// </summary>
        public static StringBuilder RTrim(this StringBuilder stringBuilder, Func<char, bool> fnMatch)
        {
            int intLength = stringBuilder.Length;
            while (intLength > 0 && fnMatch(stringBuilder[intLength - 1]))
            {
                intLength--;
            }
            stringBuilder.Length = intLength;
            return stringBuilder;
        }

        /// <summary>
        /// True when the builder is not empty and its last character matches
        /// </summary>
        public static bool EndsWithAny(this StringBuilder stringBuilder, Predicate<char> fnMatch)
        {
            return stringBuilder.Length > 0 && fnMatch(stringBuilder[stringBuilder.Length - 1]);
        }

        #endregion
    }
}

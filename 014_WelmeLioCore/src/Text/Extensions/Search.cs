using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Extensions
{
    /// <summary>
    /// Splitting text into clean parts
    /// </summary>
    public static class Search
    {
        #region Methods

        /// <summary>
        /// Splits the text at any of the separators, trims the trim characters off each part and
        /// drops the parts left empty; " #a | b " split at "|" and trimmed of ' ' gives "#a" and "b"
        /// </summary>
        public static IEnumerable<string> CleanSplit(string strText, string[] astrSeparators, char[] acTrim)
        {
            var listParts = new List<string>();
            if (string.IsNullOrEmpty(strText))
            {
                return listParts;
            }
            foreach (string strPart in strText.Split(astrSeparators, StringSplitOptions.None))
            {
                string strClean = strPart.Trim(acTrim);
                if (strClean.Length > 0)
                {
                    listParts.Add(strClean);
                }
            }
            return listParts;
        }

        #endregion
    }
}

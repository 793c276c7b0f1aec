using Linker.Engine.Exchange.Model;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Extension methods to assist with link exchange
    /// </summary>
    public static class LinkExHelper
    {
        #region Member Variables

        /// <summary>
        /// Regex for whitespace
        /// </summary>
        private static readonly Regex _whiteSpaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        #endregion Member Variables
        /// <summary>
        /// Clean up the name field
        /// </summary>
        /// <param name="name">Name to clean up</param>
        /// <returns>Name with collapsed whitespace, empty if shorter than two characters</returns>
        public static string CleanName(string name)
        {
            // Example: "  My \t\n Page " gives "My Page". " x " gives empty, because one character
            // is below the two-character minimum.
            if (string.IsNullOrWhiteSpace(name)) { return string.Empty; }

            // Every run of whitespace, including line breaks, becomes a single space before
            // trimming.
            name = _whiteSpaceRegex.Replace(name, " ").Trim();
            if (string.IsNullOrWhiteSpace(name) || name.Length < 2) { return string.Empty; }
            return name;
        }

        /// <summary>
        /// Get a link exchange as text from clean HTML
        /// </summary>
        /// <param name="linkEx">Link exchange to format as clean text</param>
        /// <returns>String containing the Link exchange as clean text</returns>
        public static string AsText(this LinkEx linkEx)
        {
            StringBuilder sbLinkEdit = new StringBuilder();
            using (StringWriter swLinkEdit = new StringWriter(sbLinkEdit))
            {
                linkEx.AppendText(swLinkEdit);
            }
            return sbLinkEdit.ToString();
        }

        /// <summary>
        /// Append text into the given buffer location
        /// </summary>
        /// <param name="linkEx">Link Exchange with HTML to convert into clean text and append</param>
        /// <param name="sbTarget">Output buffer to write clean text into</param>
        public static void AppendText(this LinkEx linkEx, TextWriter sbTarget)
        {
            // Link Exchange details
            if (!string.IsNullOrEmpty(linkEx.Name))
            {
                // Layout: name, blank line, URL, then description and note, each after a blank
                // line, with no trailing newline. Without a name the text starts with the URL.
                sbTarget.WriteLine(linkEx.Name);
                sbTarget.WriteLine();
            }
            sbTarget.Write(linkEx.PageURL);
            // Only the description and the note are output. All other metadata is left out.
            AppendMetaIf(linkEx, MetaID.PageDescription, sbTarget);
            AppendMetaIf(linkEx, MetaID.PageNote, sbTarget);
        }

        /// <summary>
        /// Append additional data if it exists
        /// </summary>
        /// <param name="linkEx">Link exhange that contains information</param>
        /// <param name="strData">New data to append</param>
        /// <param name="sbTarget">Output buffer to write clean text into</param>
        private static void AppendIf(LinkEx linkEx, string strData, TextWriter sbTarget)
        {
            if (!string.IsNullOrEmpty(strData))
            {
                sbTarget.WriteLine();
                sbTarget.WriteLine();
                sbTarget.Write(strData);
            }
        }

        /// <summary>
        /// Append meta data if it exists
        /// </summary>
        /// <param name="linkEx">Link exhange that contains information</param>
        /// <param name="metaID">Meta tag ID to append</param>
        /// <param name="sbTarget">Output buffer to write clean text into</param>
        private static void AppendMetaIf(LinkEx linkEx, MetaID metaID, TextWriter sbTarget)
        {
            // A missing entry comes back as empty and adds nothing, not even the blank line.
            string strText = linkEx.MetaData.GetValue<string>(metaID, string.Empty);
            if (!string.IsNullOrEmpty(strText))
            {
                sbTarget.WriteLine();
                sbTarget.WriteLine();
                sbTarget.Write(strText);
            }
        }
    }
}

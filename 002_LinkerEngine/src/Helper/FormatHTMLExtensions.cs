using WelmeLio.Core.Text.Serialisation;
using System;
using System.IO;
using System.Text;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Extenders to specify HTML formatting
    /// </summary>
    public static class FormatHTMLExtensions
    {
        /// <summary>
        /// Get link edit as HTML text
        /// </summary>
        /// <param name="linkEdit">Link edit to format as clean HTML</param>
        /// <returns>String containing the Link edit with clean HTML</returns>
        public static string AsHTML(this LinkEdit linkEdit)
        {
            StringBuilder sbLinkEdit = new StringBuilder();
            // AppendHTML writes through the writer into the builder. The builder keeps its text
            // after the writer is disposed, so it is read after the using block.
            using (StringWriter swLinkEdit = new StringWriter(sbLinkEdit))
            {
                linkEdit.AppendHTML(swLinkEdit);
            }
            return sbLinkEdit.ToString();
        }

        /// <summary>
        /// Append text into the given buffer location
        /// </summary>
        /// <param name="linkEdit">Link Edit with clean HTML to append</param>
        /// <param name="sbTarget">Output buffer to write into</param>
        public static void AppendHTML(this LinkEdit linkEdit, TextWriter sbTarget)
        {
        }

        /// <summary>
        /// Get link note as HTML text
        /// </summary>
        /// <param name="linkNote">Link note to format as clean html</param>
        /// <returns>String containing the Link note with cleannHTML</returns>
        public static string AsHTML(this LinkNote linkNote)
        {
            StringBuilder sbLinkEdit = new StringBuilder();
            // Same pattern as the link edit overload: the text is read from the builder once the
            // writer is closed.
            using (StringWriter swLinkEdit = new StringWriter(sbLinkEdit))
            {
                linkNote.AppendHTML(swLinkEdit);
            }
            return sbLinkEdit.ToString();
        }

        /// <summary>
        /// Append text into the given buffer location
        /// </summary>
        /// <param name="linkNote">Link Edit with clean HTML to append</param>
        /// <param name="sbTarget">Output buffer to write into</param>
        public static void AppendHTML(this LinkNote linkNote, TextWriter sbTarget)
        {
        }
    }
}

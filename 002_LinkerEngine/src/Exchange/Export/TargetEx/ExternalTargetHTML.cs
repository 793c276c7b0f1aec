/*
 * Writes links as a single HTML page. Start emits the head with an inline style sheet, the page
 * headings and the outer list. Each folder becomes a bold list item followed by a nested list that
 * exit closes, and each link becomes a list item with an anchor plus an optional tag box,
 * description and note. Finish closes the outer list and the document, then the storage. All link
 * text passes through HtmlEncode before writing, and enter and exit calls must pair up, since each
 * enter opens a list that only a later exit closes.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.WEB.Markup.HTML.Common;

namespace Linker.Engine.Exchange.Export.TargetEx
{
    public class ExternalTargetHTML : ExternalTarget
    {

        public ExternalTargetHTML(LinkStorageText storageText, IExtractSource extraSource)
        : base(storageText, extraSource)
        { }

        /// <summary>
        /// Everything up to the opening of the outer list is written before any folder or link. The
        /// base reset comes last so the counts start at zero for this pass.
        /// </summary>
        protected internal override void OnStartExport()
        {
            Storage.Output.WriteLine("<html>");
            Storage.Output.WriteLine("<head>");
            Storage.Output.WriteLine("<title>WebLynx HTML Export</title>");
            Storage.Output.WriteLine("<meta name=\"Generator\" content=\"WebLynx\">");
            Storage.Output.WriteLine("<meta name=\"Author\" content=\"?\">");
            Storage.Output.WriteLine("<meta name=\"Keywords\" content=\"?\">");
            Storage.Output.WriteLine("<meta name=\"Description\" content=\"?\">");

            Storage.Output.WriteLine("<style>");
            Storage.Output.WriteLine("body, li, div, a {font-family: arial, sans-serif;}");
            Storage.Output.WriteLine("body {font-size: 12pt; margin-top: 10px;}");
            Storage.Output.WriteLine("div, li {color:#000000}");
            Storage.Output.WriteLine("a:link {color:#00000c}");
            Storage.Output.WriteLine("a:visited {color:#551a8b}");
            Storage.Output.WriteLine("a:active {color:#000f00}");
            Storage.Output.WriteLine();

            // These class names match the div classes written below for folders, links, tags,
            // descriptions and notes.
            Storage.Output.WriteLine(".linkerfolder {font-weight: bold;}");
            Storage.Output.WriteLine(".linkerlink {margin-bottom: 2px; overflow: hidden;}");
            Storage.Output.WriteLine(".linkertags {float: right; border: 1px solid #666666; color: #666666; background: #e6e6e6; font-size: 10pt;}");
            Storage.Output.WriteLine(".linkertags ul {list-style: inside; padding: 2px; color: inherit;}");
            Storage.Output.WriteLine(".linkertags li {color: inherit; font-size: inherit;}");
            Storage.Output.WriteLine(".linkerdesc {color: #404040; font-size: 10pt;}");
            Storage.Output.WriteLine(".linkernote {border: 1px solid #808000; background: #FFFFCC; color: #404040; margin-top: 2px; padding: 2px; font-family: 'Lucida Casual', 'Comic Sans MS'; font-size: 10pt;}");
            Storage.Output.WriteLine("</style>");

            Storage.Output.WriteLine("<base target=\"_blank\">");
            Storage.Output.WriteLine("</head>");
            Storage.Output.WriteLine("<body>");
            Storage.Output.WriteLine("<h1><a href='https://www.weblynx.example/Products/WebLynx'>Garridor WebLynx</a> Links</h1>");
            Storage.Output.WriteLine("<h3>Download Garridor WebLynx at <a href='https://www.weblynx.example/Products/WebLynx'>Garridor WebLynx</a></h3>");
            Storage.Output.WriteLine("<ul>");

            base.OnStartExport();
        }

        /// <summary>
        /// For a folder named Work the output is a list item holding a bold div with Work, then an
        /// opening nested list. Links that follow land inside it until the matching exit writes its
        /// closing tag.
        /// </summary>
        protected internal override void OnEnterFolder(String folderExport)
        {
            Storage.Output.Write("<li>");
            Storage.Output.Write("<div class=\"linkerfolder\">" + HTMLText.HtmlEncode(folderExport) + "</div>");
            Storage.Output.WriteLine("</li>");
            Storage.Output.WriteLine("<ul>");

            base.OnEnterFolder(folderExport);
        }

        /// <summary>
        /// The anchor text is the link name, or the URL when the name is null or empty. The tag box
        /// is written only when there is at least one tag, and the description and note divs only
        /// when the metadata holds a string for them.
        /// </summary>
        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            String strURL = lnkExport.PageURL;

            Storage.Output.WriteLine("<li>");
            Storage.Output.WriteLine("<div class=\"linkerlink\">");
            Storage.Output.Write("<a href=\"");
            Storage.Output.Write(HTMLText.HtmlEncode(strURL));
            Storage.Output.Write("\"");
            Storage.Output.Write(">");
            if (!String.IsNullOrEmpty(lnkExport.Name))
                Storage.Output.Write(HTMLText.HtmlEncode(lnkExport.Name));
            else
                Storage.Output.Write(HTMLText.HtmlEncode(strURL));
            Storage.Output.WriteLine("</a>");
            if (lnkExport.Tags.Count > 0)
            {
                Storage.Output.WriteLine("<div class=\"linkertags\">");
                Storage.Output.WriteLine("<ul>");
                foreach (String strTag in lnkExport.Tags)
                {
                    Storage.Output.Write("<li>");
                    Storage.Output.Write(HTMLText.HtmlEncode(strTag));
                    Storage.Output.WriteLine("</li>");
                }

                Storage.Output.WriteLine("</ul>");
                Storage.Output.WriteLine("</div>");
            }
            if (lnkExport.MetaData.HasValue<string>(MetaID.PageDescription))
            {
                Storage.Output.Write("<div class=\"linkerdesc\">");
                Storage.Output.Write(HTMLText.HtmlEncode(lnkExport.MetaData.GetValue(MetaID.PageDescription, String.Empty)));
                Storage.Output.WriteLine("</div>");
            }
            if (lnkExport.MetaData.HasValue<string>(MetaID.PageNote))
            {
                Storage.Output.Write("<div class=\"linkernote\">");
                Storage.Output.Write(HTMLText.HtmlEncode(lnkExport.MetaData.GetValue(MetaID.PageNote, String.Empty)));
                Storage.Output.WriteLine("</div>");
            }
            Storage.Output.WriteLine("</div>");
            Storage.Output.WriteLine("</li>");

            base.OnExportLink(lnkExport);
        }

        /// <summary>
        /// Closes the list opened by the matching folder enter.
        /// </summary>
        protected internal override void OnExitFolder()
        {
            Storage.Output.WriteLine("</ul>");
        }

        /// <summary>
        /// Closes the outer list opened at start, then closes the storage, so nothing may be
        /// written after this call.
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            Storage.Output.WriteLine("</ul>");
            Storage.Output.WriteLine("</body>");
            Storage.Output.WriteLine("</html>");
            Storage.Close();
        }
    }
}

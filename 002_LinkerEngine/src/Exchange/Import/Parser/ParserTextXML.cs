/*
 * Imports links from an XML export in which Folder elements nest and each Link element carries URL
 * and Name attributes plus child elements holding metadata. The reader walks the file node by node
 * while the monitor is running. Folder start and end tags call Enter and Exit on the target. A
 * Link start tag adds a link that stays current until its end tag, and text inside a child element
 * is stored on that link as metadata, folders or tags. CurrentLinks counts completed links across
 * every call on the same instance.
 */
using System;
using System.IO;
using System.Xml;

using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace Linker.Engine.Exchange.Import.Parser
{
    public class ParserTextXML : ParserText
    {
        /// <summary>
        /// Never reset, so it keeps growing over successive ParseText calls.
        /// </summary>
        private int _intCurrentLinks;
        /// <summary>
        /// Turns a child element name into a MetaID; the code treats MetaID.Unknown, given here, as
        /// "no match".
        /// </summary>
        private readonly EnumCache<MetaID> _enumCache = new EnumCache<MetaID>(MetaID.Unknown);

        public ParserTextXML(IBufferTarget parserTarget)
            : base(parserTarget)
        {
        }

        public int CurrentLinks
        {
            get { return _intCurrentLinks; }
        }

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, System.IO.TextReader textReader)
        {
            XmlTextReader xmlTextReader = null;
            // The link whose child elements are being read. It is null outside a Link, and also
            // when the target rejected the link's URL.
            LinkEx linkEx = null;
            // Name of the innermost open element that is not Folder or Link; its text is what gets
            // stored.
            string strElementName = string.Empty;

            monitor.SetMessageTemplate(srcSupplier.Name);

            // Folders read from the file nest below the source's offset path.
            this.Target.MoveTo(srcSupplier.OffsetPath);

            try
            {
                xmlTextReader = new XmlTextReader(textReader);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xmlTextReader.XmlResolver = null;

                // The monitor is checked before each node, so a stop request ends the import
                // between two nodes.
                while (monitor.Running && xmlTextReader.Read())
                {
                    XmlNodeType nodeType = xmlTextReader.NodeType;
                    string strURL;

                    switch (nodeType)
                    {
                        case XmlNodeType.Element:

                            // Self-closing elements have no text and produce no EndElement node,
                            // so the current element name is just cleared; a self-closing Folder
                            // or Link is therefore neither entered nor added.
                            if (xmlTextReader.IsEmptyElement)
                            {
                                strElementName = string.Empty;
                            }
                            else
                            {
                                switch (xmlTextReader.Name)
                                {
                                    case "Folder":
                                        this.Target.Enter(xmlTextReader.GetAttribute("Name"));
                                        break;
                                    case "Link":
                                        strURL = xmlTextReader.GetAttribute("URL");
                                        // BufferTarget.AddLink returns null for empty or
                                        // non-absolute URLs; the Name and child metadata of such a
                                        // Link are then skipped.
                                        linkEx = this.Target.AddLink(new Url(strURL, "http"));
                                        if (linkEx != null)
                                        {
                                            linkEx.Name = xmlTextReader.GetAttribute("Name");
                                        }
                                        break;
                                    default:
                                        strElementName = xmlTextReader.Name;
                                        break;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            switch (xmlTextReader.Name)
                            {
                                case "Folder":
                                    this.Target.Exit();
                                    break;
                                case "Link":
                                    if (linkEx != null)
                                    {
                                        // Only links the target accepted are counted.
                                        _intCurrentLinks++;
                                        linkEx = null;
                                    }
                                    break;
                            }

                            // Clearing here keeps text after a closed child, such as whitespace
                            // before the next element, from being stored under that child's name.
                            strElementName = string.Empty;
                            break;
                        case XmlNodeType.Text:

                            if (linkEx != null)
                            {
                                MetaID metaID = _enumCache.Parse(strElementName);

                                if (metaID != MetaID.Unknown)
                                {
                                    // Element names that match a MetaID go to ProcessMeta, which
                                    // ignores ids it has no case for.
                                    ProcessMeta(linkEx, metaID, xmlTextReader.Value);
                                }
                                else
                                {
                                    // Example: for <Tags>x,y</Tags> inside a Link, when "Tags"
                                    // matches no MetaID, the value is split into "x" and "y" and
                                    // added to the link's tags.
                                    switch (strElementName)
                                    {
                                        case "Folders":
                                        // Values are split without trimming, so "a, b" yields "a"
                                        // and " b".
                                        linkEx.Folders.Add(xmlTextReader.Value.Split(new char[] { ',' }));
                                        break;
                                        case "Tags":
                                        linkEx.Tags.Add(xmlTextReader.Value.Split(new char[] { ',' }));
                                        break;
                                    }
                                }
                            }

                            break;
                    }
                }
            }
            finally
            {
                // Closes the reader even when parsing or the target throws; the exception still
                // reaches the caller.
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                    xmlTextReader = null;
                }
            }
        }

        /// <summary>
        /// Stores a metadata value with the type its id needs: text as it is, dates as a nullable
        /// DateTime, ratings as int. Ids without a case are dropped.
        /// </summary>
        private void ProcessMeta(LinkEx linkEx, MetaID metaID, string strValue)
        {
            switch (metaID)
            {
                case MetaID.SiteDescription:
                case MetaID.PageDescription:
                case MetaID.PageNote:

                    linkEx.MetaData.SetValue<string>(metaID, strValue);

                    break;
                case MetaID.PageExpires:
                case MetaID.PageLastClick:

                    linkEx.MetaData.SetValue<DateTime?>(metaID, ParseDateTime(strValue));

                    break;
                case MetaID.SiteRating:
                case MetaID.PageRating:

                    linkEx.MetaData.SetValue<int>(metaID, ParseInt(strValue));

                    break;
            }
        }

        private int ParseInt(string strSource)
        {
            // TryParse leaves 0 on failure, so text such as "five" or an empty value gives a
            // rating of 0.
            int intValue = 0;

            Int32.TryParse(strSource, out intValue);

            return intValue;
        }

        private DateTime? ParseDateTime(string strSource)
        {
            try
            {
                // Parsed with the current culture. Text that does not parse, or null, gives null
                // instead of an exception.
                return DateTime.Parse(strSource);
            }
            catch
            {
                return null;
            }
        }
    }
}

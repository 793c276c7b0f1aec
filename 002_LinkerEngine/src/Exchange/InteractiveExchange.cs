/*
 * Moves links between the application and WPF data objects, either the system clipboard or an
 * IDataObject handed in by a caller. On the way out, a list of links is exported through an
 * InternalSourceList into an InternalTargetCompiled. That compiled result is serialised to bytes
 * under the private format and, for external copies, also rendered to plain text and HTML. On the
 * way in, StartExchange takes the first usable format in a fixed order, passes it to the
 * document's AsyncUpdate importer and returns its tracker. Notes and content are rendered only to
 * text or HTML and carry no private binary format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Linker.Engine.Document;
using Linker.Engine.Exchange.Constant;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Helper;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Export.TargetSpecific;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using WelmeLio.ApplicationCore.WPF.Windows;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Common;

namespace Linker.Engine.Exchange
{
    #region class InteractiveExchange
    /// <summary>
    /// This class provides exchange porting (eg, clipboard)
    /// </summary>
    public class InteractiveExchange
    {
        #region define(s)
        // Native
        public const string ClipboardFormat = "Linker.bin.exchange";
        /// <summary>
        /// The presence check accepts both the ANSI and the wide URL format name, but StartExchange
        /// only reads the payload stored under the wide one.
        /// </summary>
        public const string UniformResourceLocator = @"UniformResourceLocator";
        public const string UniformResourceLocatorW = @"UniformResourceLocatorW";
        #endregion


        #region public static method HasExchangeData
        /// <summary>
        /// This determines if the IDataObject has exchange data
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns>true if has, false if not</returns>
        public static bool HasExchangeData(IDataObject dataObject) 
        {
            // A null data object counts as having no exchange data. URL formats are tested before
            // the private, file, text and HTML formats, and any single match returns true.
            if (dataObject != null)
            {
                // Check possible URL
                if (dataObject.GetDataPresent(UniformResourceLocator) || dataObject.GetDataPresent(UniformResourceLocatorW))
                {
                    return true;
                } 

                // Check standard formats
                if (dataObject.GetDataPresent(ClipboardFormat) || dataObject.GetDataPresent(DataFormats.FileDrop) || dataObject.GetDataPresent(DataFormats.Text) || dataObject.GetDataPresent(DataFormats.Html))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region public static method StartExchange
        /// <summary>
        /// This performs a exchange
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="document"></param>
        /// <param name="strTargetPath"></param>
        /// <returns>The tracker for exchange or null if no format</returns>
        public static ITracker StartExchange(IDataObject dataObject, LinkerDocument document, string strTargetPath)
        {
            // Validation
            if (dataObject == null)
            {
                // With no data object there is nothing to import. A later exception of any kind is
                // swallowed by the catch below and ends in the same null result.
                return null;
            }

            // Action
            try
            {
                // Linker exchange
                if (dataObject.GetDataPresent(ClipboardFormat))
                {
                    // The private binary format is tried first. A copy made by
                    // ToExternalDataObject also carries text and HTML, so this order lets the
                    // links come back with the tags and notes compiled into the binary form.
                    byte[] bData = dataObject.GetData(ClipboardFormat) as byte[];
                    // If the payload is not a byte array, control falls through to the next format
                    // check rather than returning.
                    if (bData != null)
                    {
                        LinkExCollection linkExchange = LinkExCollection.FromBinary(bData);
                        return document.AsyncUpdate.StartImportDirect(strTargetPath, linkExchange);
                    }
                }

                // File/Folder
                if (dataObject.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] astrFilePaths = dataObject.GetData(DataFormats.FileDrop) as string[];
                    if (astrFilePaths != null)
                    {
                        // Only the first dropped path is imported. The loop returns on its first
                        // pass, so dropping three files starts one import, for the first of them.
                        foreach (string strFilePath in astrFilePaths)
                        {
                            return document.AsyncUpdate.StartImportFileSystem(strTargetPath, strFilePath);
                        }
                    }
                }

                // URL (Ansi)
                if (dataObject.GetDataPresent(UniformResourceLocator) || dataObject.GetDataPresent(UniformResourceLocatorW))
                {
                    // Only the wide variant is read. When just the ANSI name is present the cast
                    // yields null and the HTML and text checks follow.
                    MemoryStream msData = dataObject.GetData(UniformResourceLocatorW) as MemoryStream;
                    if (msData != null)
                    {
                        // The URL is in ANSI, even though a wchar/unicode is provided
                        string strURL = Encoding.Unicode.GetString(msData.ToArray());

                        // Strip away terminating character (does not like in name field)
                        strURL = strURL.Substring(0, strURL.IndexOf('\0'));

                        // The URL is imported as a single text line with an empty source. If the
                        // decoded text held no null character, IndexOf returns -1, Substring above
                        // throws, and the outer catch makes the method return null.
                        return document.AsyncUpdate.StartImportText(strTargetPath, string.Empty, strURL, TextDisposition.TextLine);
                    }
                }

                // HTML
                if (dataObject.GetDataPresent(DataFormats.Html))
                {
                    string strHTML = dataObject.GetData(DataFormats.Html) as string;
                    if (strHTML != null)
                    {
                        // Extract
                        ParameterBag bagData = Functions.ExtractHTMLExchangeHeaders(strHTML);
                        // The header bag supplies the SourceURL value, used as the import source,
                        // and the #Content# value, passed on as the HTML to import.
                        string strSource = bagData["SourceURL"];
                        return document.AsyncUpdate.StartImportText(strTargetPath, strSource, bagData["#Content#"], TextDisposition.HTML);
                    }
                }

                // Text
                if (dataObject.GetDataPresent(DataFormats.Text))
                {
                    // Plain text is the last format tried. It is passed with
                    // TextDisposition.Unknown rather than TextLine or HTML.
                    string strText = dataObject.GetData(DataFormats.Text) as string;
                    if (strText != null)
                    {
                        // Try to interpret
                        return document.AsyncUpdate.StartImportText(strTargetPath, string.Empty, strText, TextDisposition.Unknown);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Not handled
            return null;
        }
        #endregion

        #region public static method ExtractExchangeData
        /// <summary>
        /// This performs a exchange
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns>The link exchange object or null if not exchange present</returns>
        public static LinkExCollection ExtractExchangeData(IDataObject dataObject)
        {
            // Validation
            if (dataObject == null)
            {
                // Only the private format is read here, so text, HTML or file drops all yield
                // null, as does any exception while decoding the bytes.
                return null;
            }

            // Action
            try
            {
                // Linker exchange
                if (dataObject.GetDataPresent(ClipboardFormat))
                {
                    byte[] bData = dataObject.GetData(ClipboardFormat) as byte[];
                    if (bData != null)
                    {
                        return LinkExCollection.FromBinary(bData);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Not handled
            return null;
        }
        #endregion

        #region public static method ToInternalDataObject
        /// <summary>
        /// This returns a data object satisfying the internal exchange format
        /// </summary>
        /// <param name="document"></param>
        /// <param name="enumLinkView"></param>
        /// <returns></returns>
        public static IDataObject ToInternalDataObject(LinkerDocument document, IEnumerable<LinkURL> enumLinkView)
        {
            // Create conversions
            ExtractSource extractSource = new ExtractSource(document.LinkerStorage);
            InternalSource internalSource = new InternalSourceList(document.LinkerStorage, null, enumLinkView);

            // Setup targets
            InternalTargetCompiled dataTarget = new InternalTargetCompiled(extractSource)
            {
                IncludeTags = true,
                IncludeNotes = true
            };

            // Execute
            internalSource.Export(new MonitorEmpty(), dataTarget);

            // Return object
            DataObject toDobj = new DataObject();
            // Only the private binary format is set, so other applications find no text or HTML
            // here; ToExternalDataObject adds both.
            toDobj.SetData(ClipboardFormat, dataTarget.Result.ToBinary());
            return toDobj;
        }
        #endregion

        #region public static method ToExternalDataObject
        /// <summary>
        /// This returns a data object satisfying the internal exchange format
        /// </summary>
        /// <param name="document"></param>
        /// <param name="enumLinkView"></param>
        /// <returns></returns>
        public static IDataObject ToExternalDataObject(LinkerDocument document, IEnumerable<LinkURL> enumLinkView)
        {
            // Create conversions
            ExtractSource extractSource = new ExtractSource(document.LinkerStorage);
            InternalSource internalSource = new InternalSourceList(document.LinkerStorage, null, enumLinkView);

            // Setup targets
            InternalTargetCompiled dataTarget = new InternalTargetCompiled(extractSource)
            {
                IncludeTags = true,
                IncludeNotes = true
            };

            // Each rendering target writes into its own LinkStorageTextString, whose Result is
            // read back after the conversion below has run.
            LinkStorageTextString linkedTarget = new LinkStorageTextString();
            ExternalTargetText textTarget = new ExternalTargetText(linkedTarget, extractSource);

            LinkStorageTextString htmlTextTarget = new LinkStorageTextString();
            ExternalTargetHTML htmlTarget = new ExternalTargetHTML(htmlTextTarget, extractSource);

            // Execute
            internalSource.Export(new MonitorEmpty(), dataTarget);
            // Export runs first so that dataTarget.Result holds the compiled collection. That same
            // collection is rendered here to text and HTML and serialised below, so all three
            // formats describe the same links.
            ExchangeHelper.LinkExchangeToTarget(dataTarget.Result, textTarget, htmlTarget);

            // Return
            DataObject toDobj = new DataObject();
            toDobj.SetData(ClipboardFormat, dataTarget.Result.ToBinary());
            // Binary, text and HTML go onto one data object: a paste into this application takes
            // the binary form through StartExchange, while other programs can take the text or
            // HTML.
            toDobj.SetData(DataFormats.Text, linkedTarget.Result);
            Functions.CopyHtmlToDataObject(toDobj, htmlTextTarget.Result);
            return toDobj;
        }
        #endregion

        #region public static method ToClipBoard
        /// <summary>
        /// This copies links to clipboard
        /// </summary>
        /// <param name="document"></param>
        /// <param name="enumLinkView"></param>
        /// <returns></returns>
        public static bool ToClipBoard(LinkerDocument document, IEnumerable<LinkURL> enumLinkView)
        {
            // This replaces whatever was on the clipboard. The result is always true, so a failure
            // reaches the caller only as an exception.
            Clipboard.SetDataObject(ToExternalDataObject(document, enumLinkView));
            return true;
        }
        #endregion

        #region public static method HasClipboardData
        /// <summary>
        /// This determines if the clipboard has exchange data
        /// </summary>
        /// <returns>true if has data, false if not</returns>
        public static bool HasClipboardData()
        {
            try
            {
                // Clipboard access can throw, for instance when another process holds the
                // clipboard open, and any such exception is reported as no data.
                return HasExchangeData(Clipboard.GetDataObject());
            }
            catch
            {
            }
            return false;
        }
        #endregion

        #region public static method FromClipBoard
        /// <summary>
        /// This copies links from clipboard
        /// </summary>
        /// <param name="document"></param>
        /// <param name="strTargetPath"></param>
        /// <returns></returns>
        public static ITracker FromClipBoard(LinkerDocument document, string strTargetPath)
        {
            // The clipboard object goes through StartExchange like any other data object, so the
            // same format order applies, and null means nothing importable was found.
            return InteractiveExchange.StartExchange(Clipboard.GetDataObject(), document, strTargetPath);
        }
        #endregion

        #region public static method SetClipboardText
        /// <summary>
        /// This sets the clipboard text
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="bIncludeHTML">true to include HTML</param>
        public static void SetClipboardText(string strData, bool bIncludeHTML = false)
        {
            // Null or empty text leaves the clipboard unchanged rather than clearing it.
            if (!string.IsNullOrEmpty(strData))
            {
                // Output text
                DataObject jDat = new DataObject();
                jDat.SetData(DataFormats.Text, strData);

                // if HTML
                if (bIncludeHTML)
                {
                    // With bIncludeHTML the same string, unchanged, is also handed to
                    // CopyHtmlToDataObject as the HTML form.
                    Functions.CopyHtmlToDataObject(jDat, strData);
                }
                Clipboard.SetDataObject(jDat);
            }
        }
        #endregion

        #region public static method GetClipboardText
        /// <summary>
        /// This gets the clipboard text
        /// </summary>
        /// <returns>text or empty if none</returns>
        public static string GetClipboardText()
        {
            // Action
            IDataObject dobjClip = Clipboard.GetDataObject();
            if (dobjClip != null)
            {
                // HTML is preferred over plain text, so a clipboard holding both returns the HTML.
                // A payload that is not a string returns null rather than an empty string.
                if (dobjClip.GetDataPresent(DataFormats.Html))
                {
                    return dobjClip.GetData(DataFormats.Html) as string;
                }
                if (dobjClip.GetDataPresent(DataFormats.Text))
                {
                    return dobjClip.GetData(DataFormats.Text) as string;
                }
            }
            return string.Empty;
        }
        #endregion

        #region public static method GetClipboardExchange
        /// <summary>
        /// This gets the clipboard text data
        /// </summary>
        /// <returns>text or null if none</returns>
        public static LinkExCollection GetClipboardExchange()
        {
            // Action
            IDataObject dobjClip = Clipboard.GetDataObject();
            // Unlike HasClipboardData, this method catches no clipboard or decoding exceptions, so
            // they reach the caller.
            if ((dobjClip != null) && dobjClip.GetDataPresent(ClipboardFormat))
            {
                byte[] bData = dobjClip.GetData(ClipboardFormat) as byte[];
                if (bData != null)
                {
                    return LinkExCollection.FromBinary(bData);
                }
            }
            return null;
        }
        #endregion

        #region public static method NotesToClipBoard
        /// <summary>
        /// This copies notes to the clipboard as text and HTML
        /// </summary>
        /// <param name="document"></param>
        /// <param name="enumLinkNotes"></param>
        /// <returns></returns>
        public static bool NotesToClipBoard(LinkerDocument document, IEnumerable<LinkNote> enumLinkNotes)
        {
            // Notes skip the compiled binary step. They are converted with ToLinkExchange and
            // rendered straight to text and HTML, so no private format is placed on the clipboard.
            IExtractSource extractSource = new ExtractSource(document.LinkerStorage);

            LinkStorageTextString linkedTarget = new LinkStorageTextString();
            ExternalTargetNotesText textTarget = new ExternalTargetNotesText(linkedTarget, extractSource);

            LinkStorageTextString htmlTextTarget = new LinkStorageTextString();
            ExternalTargetNotesHTML htmlTarget = new ExternalTargetNotesHTML(htmlTextTarget, extractSource);

            // Return object
            ExchangeHelper.LinkExchangeToTarget(enumLinkNotes.ToLinkExchange(), textTarget, htmlTarget);

            // Set clipboard
            DataObject toDobj = new DataObject();
            // With autoConvert set to true, the Unicode text can also be read back through
            // compatible text formats.
            toDobj.SetData(DataFormats.UnicodeText, linkedTarget.Result, true);
            Functions.CopyHtmlToDataObject(toDobj, htmlTextTarget.Result);
            Clipboard.SetDataObject(toDobj);

            return true;
        }
        #endregion

        #region public static method HTMLToClipBoard
        /// <summary>
        /// This sets the clipboard to HTML
        /// </summary>
        /// <param name="strTextContent"></param>
        /// <param name="strHTMLContent"></param>
        /// <returns></returns>
        public static bool HTMLToClipBoard(string strTextContent, string strHTMLContent)
        {
            // Set clipboard
            DataObject toDobj = new DataObject();
            // Text and HTML are stored independently: a reader asking for text gets
            // strTextContent, while an HTML reader gets strHTMLContent.
            toDobj.SetData(DataFormats.UnicodeText, strTextContent, true);
            Functions.CopyHtmlToDataObject(toDobj, strHTMLContent);
            Clipboard.SetDataObject(toDobj);

            return true;
        }
        #endregion

        #region public static method ContentToClipBoard
        /// <summary>
        /// This copies content to the clipboard as HTML
        /// </summary>
        /// <param name="document"></param>
        /// <param name="enumLinkContent"></param>
        /// <returns></returns>
        public static bool ContentToClipBoard(LinkerDocument document, IEnumerable<LinkContent> enumLinkContent)
        {
            // Content is rendered with the notes HTML target, and no text format is set in this
            // method, only the HTML passed to CopyHtmlToDataObject.
            LinkStorageTextString htmlTextTarget = new LinkStorageTextString();
            ExternalTargetNotesHTML htmlTarget = new ExternalTargetNotesHTML(htmlTextTarget, new ExtractSource(document.LinkerStorage));

            // Return object
            ExchangeHelper.LinkExchangeToTarget(enumLinkContent.ToLinkExchange(), htmlTarget);

            // Set clipboard
            DataObject toDobj = new DataObject();
            Functions.CopyHtmlToDataObject(toDobj, htmlTextTarget.Result);
            Clipboard.SetDataObject(toDobj);

            return true;
        }
        #endregion
    }
    #endregion
}

using System.IO;
using Linker.Engine.Document;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// What the exchange tests add to EngineZone: documents holding tags, files in temp folders,
    /// stored links read back.
    /// </summary>
    internal static class ExchangeFixture
    {
        /// <summary>
        /// A new empty temp folder for a test's files.
        /// </summary>
        public static string NewFolder()
        {
            return Path.GetDirectoryName(EngineZone.NewPath());
        }

        /// <summary>
        /// A new document, as DocumentMacros creates it, holding these tags: an import creating a
        /// tag picks its colour from WPF's palette (DisplayColorCollection), which does not load
        /// here, so tests name tags that exist.
        /// </summary>
        public static LinkerDocument NewDocument(params string[] astrTags)
        {
            LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            foreach (string strTag in astrTags)
                document.LinkerStorage.TagStorage.AddItem(Tag.Create(strTag, 0x336699));
            return document;
        }

        /// <summary>
        /// A stored link read back as the export reads it (full folder paths, tags, note).
        /// </summary>
        public static LinkEx Stored(LinkerDocument document, string strURL)
        {
            return new ExtractSource(document.LinkerStorage).GetLinkEx(new LinkURL(strURL), true, true, true);
        }
    }
}

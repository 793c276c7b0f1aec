/*
 * Writes each link's name followed by its note as plain text, rebuilding paragraphs from the word
 * splitter's chunks. Folder calls and start do nothing, and finish only closes the storage.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Text.Splitter.Parsed;

namespace Linker.Engine.Exchange.Export.TargetSpecific
{
    public class ExternalTargetNotesText : ExternalTarget
    {
        private readonly TextSplitterWord _textParser = new TextSplitterWord();
        /// <summary>
        /// Reused buffer for the current paragraph. It is emptied after every write, so no text
        /// carries into the next link.
        /// </summary>
        private readonly System.Text.StringBuilder _sbPara = new System.Text.StringBuilder();

        public ExternalTargetNotesText(LinkStorageText storageText, IExtractSource extraSource)
        : base(storageText, extraSource)
        { }

        protected internal override void OnStartExport()
        {
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            // The fallback note is fetched before GetValue runs, even when the metadata already
            // holds one.
            String pageNote = lnkExport.MetaData.GetValue(MetaID.PageNote, ExtraSource.GetNote(lnkExport.LinkUrl));

            Storage.Output.WriteLine(lnkExport.Name);
            if (!String.IsNullOrEmpty(pageNote))
            {
                foreach (String chunk in _textParser.Split(pageNote))
                {
                    // A null chunk marks a paragraph break. For chunks Hello, space, world, null,
                    // Next, the output is a line Hello world and then a line Next.
                    if (chunk == null)
                    {
                        if (_sbPara.Length > 0)
                        {
                            Storage.Output.WriteLine(_sbPara);
                            _sbPara.Length = 0;
                        }
                        continue;
                    }

                    _sbPara.Append(chunk);
                }

                // Flushes the last paragraph, which has no break after it.
                if (_sbPara.Length > 0)
                {
                    Storage.Output.WriteLine(_sbPara);
                    _sbPara.Length = 0;
                }
            }
        }

        protected internal override void OnExitFolder()
        {
        }

        protected internal override void OnFinishedExport()
        {
            Storage.Close();
        }
    }
}

/*
 * Exports links from storage into text, written either to a file or to an in-memory string, in the
 * chosen format. Execute opens storage and builds an InternalSource from the parameters. It
 * collects that source's links into an InternalTargetCompiled and reshapes them into a tree with
 * LinkExShaper. It then walks the tree depth first, driving an ExternalTarget through start, enter
 * folder, link, exit folder and finish callbacks. The three fields hold the source, target and
 * text storage of the current run, and Execute shares them with ExportChildren. On an exception
 * any file at TargetPath is deleted and the exception rethrown.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Common;
using Linker.Engine.Exchange.Export;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Export.TargetSpecific;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.TreeNamed;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Engine.AsyncOperation;

namespace Linker.Engine.Actions.Exchange.Export
{
    /// <summary>
    /// Options for one export run. SourcePath is read only for Folder and Tags sources, and
    /// SelectedLinks only for Selection and View. An empty or null TargetPath sends the output to a
    /// string instead of a file.
    /// </summary>
    class ExportParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public List<LinkURL> SelectedLinks { get; set; }

        public Engine.Exchange.ExportSource ExportSource { get; set; }
        public string SourcePath { get; set; }
        public string TargetPath { get; set; }
        public Engine.Exchange.ExportFormat ExportFormat { get; set; }
        public bool IncludeSubFolders { get; set; }
        public bool IncludeTags { get; set; }
        public bool IncludeNotes { get; set; }
    }

    /// <summary>
    /// Output carries the generated text only when the export went to a string; for a file export
    /// it stays empty.
    /// </summary>
    public class ExportResult : IMessageResult
    {
        public string Message { get; set; }
        public string Output { get; set; }
        public ExportFormat ExportFormat { get; set; }
    }


    class ExportAction : IAsynAction<ExportParams, ExportResult>
    {
        /// <summary>
        /// Set by CreateSource during Execute and read only there.
        /// </summary>
        private InternalSource _internalSource;
        /// <summary>
        /// Null when ExportFormat matches no case in CreateTarget; ExportChildren assumes it is
        /// set.
        /// </summary>
        private ExternalTarget _target;
        private LinkStorageText _storageText;

        public void Initialise(Monitor<ExportParams, ExportResult> monitor)
        {
        }

        /// <summary>
        /// Steps must run in this order: the source fills the compile target, the shaped tree is
        /// built from its Result, and only then is the external target bracketed by OnStartExport
        /// and OnFinishedExport around the tree walk.
        /// </summary>
        public void Execute(Monitor<ExportParams, ExportResult> monitor)
        {
            // Stays empty unless the storage is the string kind.
            string html = string.Empty;

            // Both usings enclose the try/catch, so the large update is ended and storage disposed
            // even when the exception is rethrown.
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            try
            {
                // The same extract source is handed to both the compile target and the external
                // target.
                IExtractSource extractSource = new ExtractSource(linkerStorage);

                monitor.SetMessageTemplate("Staring task");
                _internalSource = CreateSource(linkerStorage, monitor.Parameter);

                _storageText = CreateStorage(monitor.Parameter);

                monitor.SetMessageTemplate("Exporting '" + monitor.Parameter.TargetPath + "'");
                _target = CreateTarget(_storageText, monitor.Parameter, extractSource);

                // With no target for the format, nothing is exported, but storage is still closed
                // and the result message still formats, with the counts shown empty.
                if (_target != null)
                {
                    InternalTargetCompiled target = new InternalTargetCompiled(extractSource);
                    TreeRoot<LinkEx> result = null;
                    // The flag is true for every format except Linker.
                    LinkExShaper linkExShaper = new LinkExShaper(monitor.Parameter.ExportFormat != ExportFormat.Linker);

                    // Set before Export so the compile target applies them while links arrive.
                    target.IncludeTags = monitor.Parameter.IncludeTags;
                    target.IncludeNotes = monitor.Parameter.IncludeNotes;

                    // The monitor is passed through so the source can report progress to it.
                    _internalSource.Export(monitor, target);

                    result = linkExShaper.Transform(target.Result);

                    _target.OnStartExport();

                    ExportChildren(monitor, result);

                    _target.OnFinishedExport();
                }

                // Result is read only after Close.
                _storageText.Close();

                monitor.SetMessageTemplate("Done");

                if (_storageText is LinkStorageTextString)
                {
                    html = (_storageText as LinkStorageTextString).Result;
                }
            }
            catch (Exception)
            {
                // Removes a partial output file. Any failure while deleting is swallowed, so the
                // bare throw below rethrows the export's own exception with its stack trace.
                try
                {
                    if (File.Exists(monitor.Parameter.TargetPath))
                    {
                        File.Delete(monitor.Parameter.TargetPath);
                    }
                }
                catch (Exception)
                {
                }

                throw;
            }

            // Reached only on success, so a failed run leaves monitor.Result unset.
            monitor.Result = new ExportResult()
            {
                Message = string.Format("{0} folders and {1} links exported", _target?.FolderCount, _target?.LinkCount),
                Output = html,
                ExportFormat = monitor.Parameter.ExportFormat
            };
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Recursive tree walk. Each child is ordered by a key: "0:" plus the leaf name for a leaf
        /// without an item, or "1:" plus the item name for one with an item. So folder-only leaves
        /// come before links. For example, a folder "Zed" gets "0:Zed" and a link "Alpha" gets
        /// "1:Alpha", so Zed is written first.
        /// </summary>
        private void ExportChildren(IMonitor monitor, TreeLeaf<LinkEx> treeLeafParent)
        {
            foreach (TreeLeaf<LinkEx> leaf in treeLeafParent.Children.OrderBy(leaf => leaf.HasItem ? "1:" + leaf.Item.Name : "0:" + leaf.Name))
            {
                // Stops only this level. Each caller level checks Running again on its next child,
                // so a stop unwinds the whole walk.
                if (!monitor.Running)
                {
                    break;
                }

                // A leaf with both children and an item emits its folder block first, then its own
                // link.
                if (leaf.Children.Count > 0)
                {
                    _target.OnEnterFolder(leaf.Name);

                    ExportChildren(monitor, leaf);

                    _target.OnExitFolder();
                }

                if (leaf.Item != null)
                {
                    _target.OnExportLink(leaf.Item);
                }
            }
        }

        /// <summary>
        /// Returns null for a source kind not listed. Recurse is set only when the resolved source
        /// is an InternalSourceFolder, whichever case produced it.
        /// </summary>
        private InternalSource CreateSource(IWebLynxStorage linkerStorage, ExportParams exportParams)
        {
            InternalSource internalSource = null;

            switch (exportParams.ExportSource)
            {
                case ExportSource.Document:
                    // The OpenType value is formatted inside square brackets as the source path.
                    internalSource = ExchangeProcessor.ResolveDataSource(linkerStorage, string.Format("[{0}]", OpenType.All));
                    break;

                case ExportSource.Selection:
                // Selection and View both export the caller-supplied SelectedLinks.
                case ExportSource.View:
                    internalSource = new InternalSourceList(linkerStorage, null, exportParams.SelectedLinks);
                    break;

                case ExportSource.Construct:
                    internalSource = ExchangeProcessor.ResolveDataSource(linkerStorage, "{CON}");
                    break;

                case ExportSource.Folder:
                case ExportSource.Tags:
                    internalSource = ExchangeProcessor.ResolveDataSource(linkerStorage, exportParams.SourcePath);
                    break;
            }

            InternalSourceFolder folderSource = internalSource as InternalSourceFolder;
            if (folderSource != null)
            {
                folderSource.Recurse = exportParams.IncludeSubFolders;
            }

            return internalSource;
        }

        private LinkStorageText CreateStorage(ExportParams exportParams)
        {
            LinkStorageText linkStorage = null;

            // Null or empty TargetPath selects in-memory output, read back in Execute after Close.
            if (string.IsNullOrEmpty(exportParams.TargetPath))
            {
                linkStorage = new LinkStorageTextString();
            }
            else
            {
                linkStorage = new LinkStorageTextFile(exportParams.TargetPath);
            }

            return linkStorage;
        }

        /// <summary>
        /// XML and Linker share ExternalTargetXML and differ only by the third argument. Any other
        /// format yields null.
        /// </summary>
        private ExternalTarget CreateTarget(LinkStorageText linkStorage, ExportParams exportParams, IExtractSource extraSource)
        {
            ExternalTarget target = null;

            switch (exportParams.ExportFormat)
            {
                case ExportFormat.HTML:
                    target = new ExternalTargetHTML(linkStorage, extraSource);
                    break;

                case ExportFormat.HTMLNetScape:
                    target = new ExternalTargetHTMLNetScape(linkStorage, extraSource);
                    break;

                case ExportFormat.XML:
                    target = new ExternalTargetXML(linkStorage, extraSource, false);
                    break;

                case ExportFormat.Linker:
                    target = new ExternalTargetXML(linkStorage, extraSource, true);
                    break;

                case ExportFormat.Content:
                    target = new ExternalTargetContent(linkStorage, extraSource);
                    break;
            }

            return target;
        }
    }
}

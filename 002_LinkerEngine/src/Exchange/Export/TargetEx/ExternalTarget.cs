/*
 * Base for export targets that receive LinkEx items and write text to a LinkStorageText. It counts
 * folders entered and links exported for the pass. Subclasses override the calls to emit output
 * and call the base to keep the counts, and they must supply their own folder exit and finish
 * steps.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Exchange.Export.TargetEx
{
    public abstract class ExternalTarget
    {
        private readonly LinkStorageText _storageText;
        private readonly IExtractSource _extraSource;
        private Int32 _folderCount;
        private Int32 _linkCount;

        protected ExternalTarget(LinkStorageText storageText, IExtractSource extraSource)
        {
            _storageText = storageText;
            _extraSource = extraSource;
        }

        protected LinkStorageText Storage
        {
            get { return _storageText; }
        }

        protected IExtractSource ExtraSource
        {
            get { return _extraSource; }
        }

        public Int32 FolderCount
        {
            get { return _folderCount; }
        }

        public Int32 LinkCount
        {
            get { return _linkCount; }
        }


        /// <summary>
        /// Counts restart at zero so each pass reports only its own folders and links.
        /// </summary>
        protected internal virtual void OnStartExport()
        {
            _folderCount = 0;
            _linkCount = 0;
        }


        protected internal virtual void OnEnterFolder(String folderExport)
        {
            _folderCount++;
        }

        protected internal virtual void OnExportLink(LinkEx linkExport)
        {
            _linkCount++;
        }

        protected internal abstract void OnExitFolder();

        protected internal abstract void OnFinishedExport();

    }
}

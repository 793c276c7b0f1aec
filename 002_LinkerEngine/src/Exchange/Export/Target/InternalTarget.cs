/*
 * Base for export targets fed with stored Folder and LinkEdit objects during a walk of folders. It
 * counts exported links and holds the tag and note switches and the extract source that subclasses
 * read when building their output.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Exchange.Export.Target
{
    public abstract class InternalTarget
    {
        private readonly IExtractSource _extractSource;
        private Boolean _bIncludeTags;
        private Boolean _bIncludeNotes;
        private Int32 _linkCount;

        protected InternalTarget(IExtractSource extractSource)
        {
            _extractSource = extractSource;
        }

        public Boolean IncludeTags
        {
            get { return _bIncludeTags; }
            set { _bIncludeTags = value; }
        }

        public Boolean IncludeNotes
        {
            get { return _bIncludeNotes; }
            set { _bIncludeNotes = value; }
        }


        protected IExtractSource ExtractSource
        {
            get { return _extractSource; }
        }

        public Int32 LinkCount
        {
            get { return _linkCount; }
        }

        /// <summary>
        /// Resets the count so a reused target reports only the current pass; overrides must call
        /// this base.
        /// </summary>
        protected internal virtual void OnStartExport()
        {
            _linkCount = 0;
        }

        protected internal virtual void OnEnterFolder(Folder folderExport)
        {
        }

        /// <summary>
        /// Overrides call this last, so LinkCount grows by one per link handed in.
        /// </summary>
        protected internal virtual void OnExportLink(LinkEdit linkExport)
        {
            _linkCount++;
        }

        protected internal virtual void OnExitFolder(Folder folderExport)
        {
        }

        protected internal virtual void OnFinishedExport()
        {
        }

    }
}

/*
 * Compiles exported links into a LinkExCollection, either a new one or one supplied by the caller,
 * which Result returns after the pass. A PathTracker follows the folder enter and exit calls, so
 * each link records the folder path it was found under. A link met again under another folder
 * gains that path without being rebuilt.
 */
using System;
using Linker.Engine.Exchange.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Model;
using JetBrains.Annotations;

namespace Linker.Engine.Exchange.Export.Target
{
    public class InternalTargetCompiled : InternalTarget
    {
        private readonly LinkExCollection _linkExCollection;
        private readonly PathTracker _pathTracker = new PathTracker();

        public InternalTargetCompiled(IExtractSource extraSource) : base(extraSource)
        {
            _linkExCollection = new LinkExCollection();
        }

        /// <summary>
        /// Results are added to the given collection, which Result then returns.
        /// </summary>
        public InternalTargetCompiled([NotNull] LinkExCollection linkExCollection, IExtractSource extraSource) : base(extraSource)
        {
            _linkExCollection = linkExCollection;
        }

        [NotNull]
        public LinkExCollection Result => _linkExCollection;

        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        protected internal override void OnEnterFolder(Folder folderExport)
        {
            _pathTracker.EnterFolder(folderExport.Name);
            base.OnEnterFolder(folderExport);
        }

        protected internal override void OnExportLink(LinkEdit lnkExport)
        {
            // Declarations
            LinkEx lnkEx;
            Boolean bNewLinkEx;

            // Create and process if new
            lnkEx = _linkExCollection.Add(lnkExport.URL, out bNewLinkEx);
            if (bNewLinkEx)
            {
                lnkEx.ImportLink(lnkExport);
                if (IncludeTags)
                    lnkEx.Tags.Add(ExtractSource.GetTags(lnkExport));
                if (IncludeNotes)
                {
                    String note = ExtractSource.GetNote(lnkExport);
                    if (!String.IsNullOrEmpty(note))
                        lnkEx.MetaData.SetValue(MetaID.PageNote, note);
                }
            }

            // Ensure folder path in place
            if (_pathTracker.HavePath)
                lnkEx.Folders.Add(_pathTracker.CurrentPath);

            // Counted once per call, including repeats of a URL already in the collection.
            base.OnExportLink(lnkExport);
        }

        protected internal override void OnExitFolder(Folder catExport)
        {
            _pathTracker.ExitFolder();
            base.OnExitFolder(catExport);
        }

        protected internal override void OnFinishedExport()
        {
            base.OnFinishedExport();
        }
    }
}

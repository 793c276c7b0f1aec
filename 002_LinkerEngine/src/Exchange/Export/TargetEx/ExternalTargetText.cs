/*
 * Writes links as plain text. Each folder entered prints its full tracked path and a blank line,
 * and each link prints its URL indented by one tab per folder level. Each folder exit prints a
 * blank line and steps the path back.
 */
using System;
using Linker.Engine.Exchange.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Exchange.Export.TargetEx
{
    public class ExternalTargetText : ExternalTarget
    {
        private readonly PathTracker _pathTracker = new PathTracker();

        public ExternalTargetText(LinkStorageText storageText, IExtractSource extraSource)
        : base(storageText, extraSource)
        { }

        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        protected internal override void OnEnterFolder(String folderExport)
        {
            _pathTracker.EnterFolder(folderExport);

            Storage.Output.WriteLine(_pathTracker.CurrentPath);
            Storage.Output.WriteLine();

            base.OnEnterFolder(folderExport);
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            String strURL = lnkExport.PageURL;

            // At a depth of 2 this writes two tab characters before the URL.
            Storage.Output.Write(new String('\t', _pathTracker.Depth));
            Storage.Output.WriteLine(strURL);

            base.OnExportLink(lnkExport);
        }

        protected internal override void OnExitFolder()
        {
            // The blank line separates this folder's links from whatever follows.
            Storage.Output.WriteLine();
            _pathTracker.ExitFolder();
        }

        /// <summary>
        /// Closes the storage without writing any trailer.
        /// </summary>
        protected internal override void OnFinishedExport()
        {
            Storage.Close();
        }
    }
}

/*
 * Batch of folder-page changes with version ranges for the whole set and for this block.
 */
using System.Collections.Generic;
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.FolderPage
{
    public class FolderPageSync
    {
        public BlockVersion VersionTotal { get; set; }

        public BlockVersion VersionBlock { get; set; }

        public List<FolderPageReference> Changes { get; set; }
    }
}

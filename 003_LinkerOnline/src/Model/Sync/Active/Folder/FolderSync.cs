/*
 * Batch of folder changes with version ranges for the whole set and for this block.
 */
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;
using System.Collections.Generic;

namespace Linker.Online.Model.Sync.Active.Folder
{
    public class FolderSync
    {
        public BlockVersion VersionTotal { get; set; }

        public BlockVersion VersionBlock { get; set; }

        public List<FolderReference> Changes { get; set; }
    }
}

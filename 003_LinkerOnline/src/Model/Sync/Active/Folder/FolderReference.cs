/*
 * One folder delta: Guid ID, server version, update or delete flag, and folder data.
 */
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;
using System;

namespace Linker.Online.Model.Sync.Active.Folder
{
    public class FolderReference : BaseDeltaIdentity<Guid>
    {
        public SyncChange Change { get; set; }

        public FolderData Data { get; set; }
    }
}

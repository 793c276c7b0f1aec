/*
 * Delta linking a folder Guid to a page ID, marked as update or delete.
 */
using System;
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;

namespace Linker.Online.Model.Sync.Active.FolderPage
{
    public class FolderPageReference : BaseDelta
    {
        public SyncChange Change { get; set; }

        public Guid FolderID {get;set;}

        public long PageID {get;set;}
    }
}

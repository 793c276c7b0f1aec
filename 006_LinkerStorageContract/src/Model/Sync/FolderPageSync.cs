/*
 * Sync record of one folder-page link, with a deleted flag and optional server version.
 */
using System;


namespace Linker.Storage.Contract.Model.Sync
{
    public class FolderPageSync
    {
		public Guid FolderID { get; set; }
		
		public long PageID { get; set; }
		
		public bool Deleted { get; set; }
		
		public ulong? ServerVersion { get; set; }
    }
}

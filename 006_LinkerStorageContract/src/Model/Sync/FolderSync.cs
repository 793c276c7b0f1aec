/*
 * Flat sync record of a folder's ID, parent, name and depth, plus a deleted flag and optional
 * server version.
 */
using System;


namespace Linker.Storage.Contract.Model.Sync
{
	public class FolderSync
	{
		public Guid ID { get; set; }
		
		public Guid ParentID { get; set; }
		
		public string Name { get; set; }
		
		public int Depth { get; set; }
		
		public bool Deleted { get; set; }
		
		public ulong? ServerVersion { get; set; }
	}
}

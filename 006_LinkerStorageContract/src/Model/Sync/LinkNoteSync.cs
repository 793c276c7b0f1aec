/*
 * Sync record of a note by ID, with a deleted flag and optional server version.
 */
namespace Linker.Storage.Contract.Model.Sync
{
	public class LinkNoteSync
	{
		public long ID { get; set; }
		
		public string Note { get; set; }
		
		public bool Deleted { get; set; }
		
		public ulong? ServerVersion { get; set; }
	}
}

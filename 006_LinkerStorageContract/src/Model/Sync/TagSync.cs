/*
 * Sync record of a tag's ID, name and display color, with a deleted flag and optional server
 * version.
 */
using System;


namespace Linker.Storage.Contract.Model.Sync
{
	public class TagSync
	{
		public Guid ID { get; set; }
		
		public string Name { get; set; }
		
		public int DisplayColor { get; set; }
		
		public bool Deleted { get; set; }
		
		public ulong? ServerVersion { get; set; }
	}
}

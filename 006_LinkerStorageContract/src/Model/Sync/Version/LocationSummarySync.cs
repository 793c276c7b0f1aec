/*
 * Summarises one tag or folder location for sync: its name, its lowest and highest page IDs, a
 * page count, and three optional server versions.
 */
using System;


namespace Linker.Storage.Contract.Model.Sync.Version
{
	public class LocationSummarySync
	{
		public Guid LocationID { get; set; }
		
		public string Name { get; set; }
		
		public long PageIDMax { get; set; }
		
		public long PageIDMin { get; set; }
		
		public long PageIDCount { get; set; }
		
		public ulong? MinServerVersion { get; set; }
		
		public ulong? CheckServerVersion { get; set; }
		
		public ulong? MaxServerVersion { get; set; }
	}
}

/*
 * Groups location summaries into one list for tags and one for folders.
 */
using System;
using System.Collections.Generic;


namespace Linker.Storage.Contract.Model.Sync.Version
{
	public class SummarySync
	{
		public List<LocationSummarySync> Tags { get; set; }
		
		public List<LocationSummarySync> Folders { get; set; }
	}
}

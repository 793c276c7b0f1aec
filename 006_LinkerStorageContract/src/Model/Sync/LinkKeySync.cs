/*
 * Pairs a page ID with its site ID for sync.
 */
namespace Linker.Storage.Contract.Model.Sync
{
	public class LinkKeySync
	{
		public long PageID { get; set; }
		
		public long SiteID { get; set; }
	}
}

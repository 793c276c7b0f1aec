/*
 * Flattens a link into one sync record. The Page_ fields mirror PageLE's ID, path and details, the
 * Site_ fields carry the site's ID, path, description and rating, and a deleted flag and optional
 * server version follow.
 */
using System;


namespace Linker.Storage.Contract.Model.Sync
{
	public class LinkSync
	{
		public long Page_ID { get; set; }
		
		public string Page_Path { get; set; }
		
		public string Page_Name { get; set; }
		
		public string Page_Description { get; set; }
		
		public int? Page_Rating { get; set; }
		
		public DateTime? Page_Expires { get; set; }
		
		public DateTime? Page_LastClick { get; set; }
		
		
		public long Site_ID { get; set; }
		
		public string Site_Path { get; set; }
		
		public string Site_Description { get; set; }
		
		public int? Site_Rating { get; set; }
		
		
		public bool Deleted { get; set; }
		
		public ulong? ServerVersion { get; set; }
	}
}

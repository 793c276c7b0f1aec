/*
 * Carries the criteria for filtering a link list: search text, an optional online state, rating
 * bounds, and tag sets to include or exclude.
 */
using System;
using Linker.Storage.Contract.Constant;


namespace Linker.Storage.Contract.Model.Parameter
{
	public class ListFilterQP
	{
		public string Search { get; set; }
		
		public OnlineState? OnlineState { get; set; }
		
		public int RatingMin { get; set; }
		
		public int RatingMax { get; set; }
		
		public Guid[] InlcudeTags { get; set; }
		
		public Guid[] ExcludeTags { get; set; }
	}
}

/*
 * The top-level store, holding the roots object, a checksum string and an integer version.
 */
namespace Linker.Storage.Chrome.Contract.Model
{
	public class BookmarkStore 
	{
		public BookmarkRoots  roots { get; set; }
        public string checksum { get; set; }
        public int version { get; set; }
	}
}

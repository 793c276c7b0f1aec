/*
 * Groups three root folders, bookmark_bar, other and synced, each of which can be null.
 */
namespace Linker.Storage.Chrome.Contract.Model
{
    public class BookmarkRoots
    {
         public BookmarkRoot bookmark_bar { get; set; }
         public BookmarkRoot other { get; set; }
         public BookmarkRoot synced { get; set; }
    }
}

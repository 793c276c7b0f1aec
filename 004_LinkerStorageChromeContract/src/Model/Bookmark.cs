/*
 * A bookmark entry that adds a url string to the shared holder fields.
 */
namespace Linker.Storage.Chrome.Contract.Model
{
    using Linker.Storage.Chrome.Contract.Model.Common;

    public class Bookmark : BookmarkHolder
    {
        public string url { get; set; }
    }
}

namespace Linker.Storage.FireFox.Contract.Model
{
    /// <summary>
    /// One bookmark of a Firefox profile: its bookmark ID, the address it points at and its title.
    /// </summary>
    public class FirefoxLink
    {
        /// <summary>
        /// Bookmark ID (moz_bookmarks.id); folders, tags and attributes are fetched by it.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Address of the bookmarked page.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Title the user gave the bookmark, or the page title when none was given.
        /// </summary>
        public string Title { get; set; }
    }
}

namespace Linker.Storage.FireFox.Contract.Model
{
    /// <summary>
    /// One annotation of a bookmark, e.g. Name "description" with the bookmark's description.
    /// </summary>
    public class FirefoxAttribute
    {
        /// <summary>
        /// Last segment of the annotation name ("bookmarkProperties/description" gives "description").
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Annotation content.
        /// </summary>
        public string Value { get; set; }
    }
}

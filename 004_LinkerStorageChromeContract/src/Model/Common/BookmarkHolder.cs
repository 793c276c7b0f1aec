/*
 * Shared fields for bookmark entries and root folders, both of which derive from this class.
 */
namespace Linker.Storage.Chrome.Contract.Model.Common
{
    using System.Collections.Generic;
    using Linker.Storage.Chrome.Contract.Model;

    public class BookmarkHolder 
    {
        public string id {get; set;}
        public string type { get; set; }
        public string name {get; set;}
        /// <summary>
        /// These are nullable, so a missing timestamp stays null rather than becoming zero.
        /// </summary>
        public long? date_added { get; set; }
        public long? date_modified { get; set; }
        /// <summary>
        /// Every child is typed as Bookmark, so nested nodes carry url alongside these fields.
        /// </summary>
        public List<Bookmark> children { get; set; }
    }
}

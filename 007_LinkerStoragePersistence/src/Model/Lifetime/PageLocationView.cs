/*
 * Row pairing a page ID with a location Guid and that pairing's deletion time.
 */
using System;

namespace Linker.Storage.Persistence.Model.Lifetime
{
    public class PageLocationView
    {
        public Guid LocationID { get; set; }
        public long PageID { get; set; }
        public DateTime? DateDeleted { get; set; }
    }
}

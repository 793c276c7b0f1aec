/*
 * A plain pair of a tag ID and a page count, with no change notification or validation.
 */
using System;
namespace Linker.Storage.Contract.Model.Composite
{
    public class LinkTag
    {
        public Guid TagID
        {
            get;
            set;
        }
        public int PageCount
        {
            get;
            set;
        }
    }
}

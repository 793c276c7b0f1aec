/*
 * Collection of link views keyed by the page ID parsed from each URL. Adding a URL whose page ID
 * is already present returns the existing view unchanged, even when a different name is given, so
 * duplicates collapse to one entry.
 */
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Data.Model.Structure;
using System.Collections.Generic;

namespace Linker.Engine.Collections
{
    public class LinkViewCollection :
        ListItemCollection<long, LinkView>
    {
        public LinkViewCollection() : base()
        {
        }

        public LinkView Add(string strURL)
        {
            return (Add(strURL, string.Empty));
        }

        public LinkView Add(string strURL, string strName)
        {
            LinkView link;
            LinkURL linkURL = new LinkURL(strURL);

            link = this[linkURL.PageID];

            if (link == null)
            {
                link = new LinkView(linkURL, strName);

                Add(link);
            }

            return (link);
         }

        public void Add(IEnumerable<string> enumURLs)
        {
            LinkView link;
            LinkURL linkURL;

            foreach (var strURL in enumURLs)
            {
                linkURL = new LinkURL(strURL);

                // The bulk add uses the same lookup with empty names and returns nothing, so URLs
                // sharing a page ID are added once.
                link = this[linkURL.PageID];

                if (link == null)
                {
                    link = new LinkView(linkURL, string.Empty);

                    Add(link);
                }
            }
        }
    }
}

using Linker.Storage.Contract.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared
{
    /// <summary>
    /// A collection of links used internally
    /// </summary>
    public class LinkSelection {
        #region Class Variables
        /// <summary>
        /// Order matters: comparison in UpdateList is by position.
        /// </summary>
        private readonly List<LinkURL> _lstLinks = new List<LinkURL>();
        #endregion
        #region Constructor
        public LinkSelection() { }
        public LinkSelection(IEnumerable<string> enumLinks) {
            // A null enumeration yields an empty selection.
            UpdateList(enumLinks);
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets count of stored links
        /// </summary>
        public int LinkCount => _lstLinks.Count;

        /// <summary>
        /// Gets the link if we have only one link
        /// </summary>
        public LinkURL LinkSingle => _lstLinks.Count == 1 ? _lstLinks[0] : null;

        /// <summary>
        /// Gets the list of links wrapped
        /// </summary>
        public List<LinkURL> Links => _lstLinks;

        /// <summary>
        /// Gets the list of link wrapped link ids
        /// </summary>
        public IEnumerable<string> LinkIDs => Links.Select((lstLink) => lstLink.URL);

        #endregion
        #region Public Functions

        /// <summary>
        /// Checks to see if we have any links in our set
        /// </summary>
        /// <returns>True if count is greater then 0</returns>
        public bool HaveLinks() {
            return _lstLinks.Count>0;
        }

        /// <summary>
        /// Updates the internal list with the specified enumeration
        /// </summary>
        /// <param name="enumLinks">Enumeration ids</param>
        /// <returns>True if this caused a change</returns>
        public bool UpdateList(IEnumerable<string> enumLinks) {
            if(enumLinks == null) {
                if(_lstLinks.Count>0) {
                    _lstLinks.Clear();
                }
                // A null input always reports a change, even if the list was already empty.
                return true;
            }

            bool bInvalidate = false;
            int i = 0;
            // Reuses entries position by position and replaces one only when its site or page id
            // differs, so reordering counts as a change.
            foreach(string boxLink in enumLinks) {
                LinkURL curLink = new LinkURL(boxLink);
                if(i<_lstLinks.Count) {
                    // Identity is the site and page id pair, not the URL text.
                    if(Links[i].SiteID!=curLink.SiteID||Links[i].PageID!=curLink.PageID) {
                        _lstLinks[i]=curLink;
                        bInvalidate=true;
                    }
                } else {
                    _lstLinks.Add(curLink);
                    bInvalidate=true;
                }
                i++;
            }
            // Entries beyond the new input length are dropped. For example, 5 old links and 3 new
            // ones remove the last 2.
            if(i<_lstLinks.Count) {
                _lstLinks.RemoveRange(i, _lstLinks.Count-i);
                bInvalidate=true;
            }
            return bInvalidate;
        }
        #endregion
    }
}

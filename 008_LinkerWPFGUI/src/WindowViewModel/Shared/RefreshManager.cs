/*
 * Coordinates screen refreshes between registered IRefreshable views. A view that changed data
 * calls MarkForRefresh, which records the affected DisplayElements on every other entry that shows
 * them. When only link counts or filter labels are affected, it marks only entries whose link IDs
 * overlap the changed links. Pump, called repeatedly, starts at most one due refresh per call,
 * throttled by each view's Frequency. Entries for IRefreshableLinks views keep a set of their link
 * IDs, refreshed when the view raises LinksIDsChanged, and all list access goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.Constant;
using Linker.WPFGUI.Interfaces;

namespace Linker.WPFGUI.WindowViewModel.Shared
{
    public class RefreshManager
    {
        readonly object _objLock = new object();
        readonly List<Entry> _listRefreshables = new List<Entry>();

        public void Add(IRefreshable refreshable)
        {
            if (refreshable == null)
                return;
            lock (_objLock)
            {
                // Registering the same view twice is ignored; identity is by reference, not
                // Equals.
                if (IndexOf(refreshable) == -1)
                {
                    var entry = new Entry(refreshable);
                    var linksRefreshable = refreshable as IRefreshableLinks;
                    _listRefreshables.Add(entry);
                    // The ID set is captured here and again on each LinksIDsChanged; views that
                    // are not IRefreshableLinks keep a null set and match every link.
                    entry.UpdateLinksIDs();
                    if (linksRefreshable != null)
                        linksRefreshable.LinksIDsChanged += Refreshable_LinksIDsChanged;
                }
            }
        }

        public void Remove(IRefreshable refreshable)
        {
            if (refreshable == null)
                return;
            lock (_objLock)
            {
                int index = IndexOf(refreshable);
                if (index != -1)
                {
                    var linksRefreshable = refreshable as IRefreshableLinks;
                    _listRefreshables.RemoveAt(index);
                    if (linksRefreshable != null)
                        linksRefreshable.LinksIDsChanged -= Refreshable_LinksIDsChanged;
                }
            }
        }
        /// <summary>
        /// Entries are checked in registration order and the first due one is started before
        /// returning, so earlier entries can hold later ones back until the next Pump; StartRefresh
        /// runs while the lock is held.
        /// </summary>
        public void Pump()
        {
            lock (_objLock)
            {
                foreach (var refreshable in _listRefreshables)
                {
                    var displayElements = refreshable.CheckRefresh();
                    if (displayElements != DisplayElements.None)
                    {
                        refreshable.Refreshable.StartRefresh(displayElements);
                        return;
                    }
                }
            }

        }

        public void MarkForRefresh(IRefreshable refreshableSender, DisplayElements displayElements, Storage.Contract.Interface.Common.ILinkID[] linkUrls)
        {
            lock (_objLock)
            {
                foreach (var refreshable in _listRefreshables)
                {
                    // The sender is skipped by reference so a view never marks itself.
                    if (!ReferenceEquals(refreshable.Refreshable, refreshableSender) && refreshable.ShouldRefresh(displayElements, linkUrls))
                        refreshable.MarkForRefresh(displayElements);
                }
            }
        }

        int IndexOf(IRefreshable refreshable)
        {
            return _listRefreshables.FindIndex((i) => { return ReferenceEquals(i.Refreshable, refreshable); });
        }
        void Refreshable_LinksIDsChanged(object sender, EventArgs e)
        {
            lock (_objLock)
            {
                int index = IndexOf(sender as IRefreshable);
                // Events from views that are no longer registered are ignored.
                if (-1 < index)
                    _listRefreshables[index].UpdateLinksIDs();
            }
        }

        /// <summary>
        /// Per-view bookkeeping: the pending elements, the last refresh time and the view's link
        /// IDs.
        /// </summary>
        class Entry
        {
            readonly IRefreshable _refreshable;
            DisplayElements _displayElements;
            /// <summary>
            /// MinValue makes the first pending refresh due at once.
            /// </summary>
            DateTime _dtLastRefresh = DateTime.MinValue;
            System.Collections.Generic.HashSet<long> _setLinkIDs;

            public Entry(IRefreshable refreshable)
            {
                _refreshable = refreshable;
            }
            public IRefreshable Refreshable => _refreshable;

            public bool ShouldRefresh(DisplayElements displayElements, Storage.Contract.Interface.Common.ILinkID[] linkUrls)
            {
                if ((_refreshable.Elements & displayElements) != DisplayElements.None)
                {
                    // If nothing of the overlap remains once LinksCount and FilterLabel are
                    // removed, the change matters only when it touches this view's links. For
                    // example, a view showing LinksCount that is told of a LinksCount change
                    // refreshes only if one of the given PageIDs is in its set; with no link list
                    // or no ID set it refreshes anyway.
                    if ((_refreshable.Elements & displayElements & ~(DisplayElements.LinksCount | DisplayElements.FilterLabel)) == DisplayElements.None && linkUrls != null && _setLinkIDs != null)
                        return _setLinkIDs.Overlaps(linkUrls.Select((link) => link.PageID));
                    return true;
                }
                return false;
            }

            public DisplayElements CheckRefresh()
            {
                // Pending flags are handed out only after more than Frequency milliseconds have
                // passed since the last hand-out: with Frequency 500 and 300 ms elapsed it returns
                // None and keeps them pending. Once returned, the flags are cleared and the clock
                // restarts.
                if (_displayElements != DisplayElements.None)
                    if ((DateTime.Now - _dtLastRefresh).TotalMilliseconds > _refreshable.Frequency)
                    {
                        var e = _displayElements;
                        _dtLastRefresh = DateTime.Now;
                        _displayElements = DisplayElements.None;
                        return e;
                    }
                return DisplayElements.None;
            }

            public void MarkForRefresh(DisplayElements displayElements)
            {
                // Marks accumulate until CheckRefresh takes them; from each request, only elements
                // the view displays, plus ScrollPosition, are kept.
                _displayElements |= (_refreshable.Elements | DisplayElements.ScrollPosition) & displayElements;
            }

            public void UpdateLinksIDs()
            {
                var linkIDs = default(IEnumerable<long>);
                // A null result from GetLinkIDs also clears the set, which makes ShouldRefresh
                // refresh on any matching element again.
                if (_refreshable is IRefreshableLinks linksRefreshable)
                    linkIDs = linksRefreshable.GetLinkIDs();
                if (linkIDs == null)
                    _setLinkIDs = null;
                else
                    _setLinkIDs = new System.Collections.Generic.HashSet<long>(linkIDs);
            }
        }
    }
}

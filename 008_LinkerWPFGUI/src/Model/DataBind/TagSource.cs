/*
 * Keeps an IListCollectionSync of tags in step with the current document's tag storage. A document
 * change clears the collection and starts a full fetch, while StartRefresh starts a fetch of the
 * changes since the last DeltaRecord. Each completion is queued to the WPF dispatcher and applied
 * only if its tracker is still the current one. InitialLoad becomes true at the first Reload
 * result. Adds and updates go straight to storage, whereas DeleteTags removes tags from the
 * collection, gathers the removed models through CollectionChanged, and then starts a background
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Linker.Engine.Actions.ReadDelta;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace Linker.WPFGUI.Model.DataBind
{
    public class TagSource : DocumentSource
        {
        #region Init
        private IListCollectionSync<Guid, Tag> _tagCollection;
            /// <summary>
            /// Set at the first Reload and never reset afterwards, not even when the document
            /// changes.
            /// </summary>
            private bool _initialLoad;
            /// <summary>
            /// Non-null only while DeleteTags runs; the CollectionChanged handler fills it during
            /// that window.
            /// </summary>
            private List<Tag> _listDelete;
            /// <summary>
            /// The tracker of the fetch in flight, or null when no fetch is running.
            /// </summary>
            private ITracker _trackerLoad;
            /// <summary>
            /// Set when a full load cancels a running fetch, so that the fetch's completion
            /// restarts the load instead of applying its result.
            /// </summary>
            private bool _bReprocess;
            /// <summary>
            /// The change marker from the last applied result; a null value makes the next fetch a
            /// full one.
            /// </summary>
            private DeltaRecord _deltaRecord;


            public TagSource(IListCollectionSync<Guid, Tag> tagCollection)
            {
            _tagCollection = tagCollection;
            // Deleted tags are gathered only through this event, so if the collection does not
            // raise it, DeleteTags sends an empty list.
            INotifyCollectionChanged notifyCollectionChanged = _tagCollection as INotifyCollectionChanged;
            if(notifyCollectionChanged!=null)
                {
                notifyCollectionChanged.CollectionChanged += _tagCollection_CollectionChanged;
                }
            }

        protected override void DisposeObject()
            {
            if (_tagCollection != null)
                {
                INotifyCollectionChanged notifyCollectionChanged = _tagCollection as INotifyCollectionChanged;
                if (notifyCollectionChanged != null)
                    {
                    notifyCollectionChanged.CollectionChanged -= _tagCollection_CollectionChanged;
                    }
                _tagCollection = null;
                }
            base.DisposeObject();
            }

            #endregion

        public bool InitialLoad
            {
            get
                {
                return _initialLoad;
                }
            }

            public IListCollectionSync<Guid, Tag> Tags
            {
                get
                {
                return _tagCollection;
                }
            }

        public void StartRefresh(bool syncItems)
            {
            StartFetchDeltaTags(false, syncItems);
            }

        public void AddTag(Tag tagUpdate)
            {
            // This only writes to storage; the bound collection is not touched here.
            LinkerDocument.LinkerStorage.TagStorage.AddItem(tagUpdate);
            }

        public void UpdateTag(Tag tagUpdate)
            {
            LinkerDocument.LinkerStorage.TagStorage.UpdateItem(tagUpdate);
            }

        public void DeleteTags(IEnumerable<Tag> enumTags)
            {
            // Created before the removals, because only removals reported while this list exists
            // are gathered.
            _listDelete = new List<Tag>();
            foreach (Tag tag in enumTags)
                {
                _tagCollection.Remove(tag.ID);
                }
            if (_listDelete != null)
                {
                // The gathered tags are deleted from storage in the background, with no completion
                // callback.
                LinkerDocument.AsyncUpdate.StartTagDelete(_listDelete, null);
                _listDelete = null;
                }
            }

        protected override void OnDocumentChanging()
            {
            base.OnDocumentChanging();
            }

        protected override void OnDocumentChanged()
            {
            // Drops the old document's tags and its change marker, so the next fetch is a full
            // one.
            _tagCollection.Clear();
            _deltaRecord = null;
            if (LinkerDocument != null)
                {
                StartFetchDeltaTags(true, false);
                }
            base.OnDocumentChanged();
            }

        void _tagCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
            switch (args.Action)
                {
                case NotifyCollectionChangedAction.Remove:
                    {
                    if (_listDelete != null)
                        {
                        // Only the first old item of each Remove event is taken, and only when it
                        // is an ItemCheckSync wrapper; any other item type is skipped.
                        ItemCheckSync<Guid, Tag> itemCheckSync = args.OldItems[0] as ItemCheckSync<Guid, Tag>;
                        if (itemCheckSync != null)
                            {
                            _listDelete.Add(itemCheckSync.Model);
                            }
                        }
                    break;
                    }
                }
            }

        void StartFetchDeltaTags(bool bFullLoad, bool syncItems)
            {
            if (!HaveDocument)
                {
                return;
                }

            // When no fetch is running, a full load clears the marker before fetching; a refresh
            // continues from _deltaRecord.
            if (_trackerLoad == null)
                {
                if (bFullLoad)
                    {
                    _deltaRecord = null;
                    }
                _bReprocess = false;
                _trackerLoad = LinkerDocument.AsyncRead.StartFetchDeltaTags(_deltaRecord, syncItems, AsyncFetchDeltaTagsComplete);
                }
            else
                {
                // A refresh that arrives during a fetch is dropped, while a full load cancels the
                // fetch and marks it for restart.
                if (bFullLoad)
                    {
                    _trackerLoad.Cancel();
                    _bReprocess = true;
                    }
                }
            }

        void AsyncFetchDeltaTagsComplete(ITracker<FetchDeltaTagsResult> tracker)
            {
            Action<ITracker<FetchDeltaTagsResult>> del = SyncFetchTagUpdatesComplete;
            // Queues the handling onto the application's dispatcher instead of running it on the
            // completing thread.
            Application.Current.Dispatcher.BeginInvoke(del, tracker);
            }

        void SyncFetchTagUpdatesComplete(ITracker<FetchDeltaTagsResult> tracker)
            {
            // A completion that arrives after disposal finds the collection set to null and is
            // ignored.
            if(_tagCollection==null)
                {
                return;
                }

            // A stale completion from an older tracker is dropped.
            if (tracker != _trackerLoad)
                {
                return;
                }

            // Cleared first, so that the restart below is not treated as a second concurrent
            // fetch.
            _trackerLoad = null;

            // A full load cancelled this fetch, so its result is dropped and the full load runs.
            if (_bReprocess)
                {
                StartFetchDeltaTags(true, false);
                return;
                }

            FetchDeltaTagsResult result = tracker.Result;
            switch (result.Change)
                {
                case DeltaChange.Cleared:
                    {
                    _tagCollection.Clear();
                    break;
                    }
                case DeltaChange.Reload:
                    {
                    // Set before Load, so anything that reacts to the load already reads
                    // InitialLoad as true.
                    _initialLoad = true;
                    _tagCollection.Load(result.TagsUpdate);
                    break;
                    }
                case DeltaChange.Partial:
                    {
                    // Partial results use Update with UpdateFrom rather than Load, then remove
                    // TagsDelete and pass TagsSync to RemoveNot.
                    _tagCollection.Update(result.TagsUpdate, (Tag s, Tag d) => { d.UpdateFrom(s); });
                    _tagCollection.Remove(result.TagsDelete);
                    _tagCollection.RemoveNot(result.TagsSync);
                    break;
                    }
                }
            // Stored after every result that reaches this point, so the next refresh asks only for
            // later changes.
            _deltaRecord = result.ChangeMonitor;
            }


        }
}

/*
 * Feeds the same fetched tags into one or more tag collections and offers no path to add, update
 * or delete tags. A document change clears every collection and starts a full fetch, and
 * StartRefresh asks for the changes since the last DeltaRecord. Completions are queued to the
 * dispatcher, and only the current tracker's result is applied. Each result is applied to every
 * collection in turn, so all of them end up with the same tags.
 */
using System;
using Linker.Engine.Actions.ReadDelta;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using System.Windows;
using Linker.Storage.Contract.Model;

namespace Linker.WPFGUI.Model.DataBind
{
    public class TagSourceReadonly:DocumentSource
        {
        #region Init
            private IListCollectionSync<Guid, Tag>[] _tagCollection;
            private ITracker _trackerLoad;
            private bool _bReprocess;
            private DeltaRecord _deltaRecord;


            /// <summary>
            /// The params array lets callers pass any number of collections; with none, the array
            /// is empty and fetched results change nothing.
            /// </summary>
            public TagSourceReadonly(params IListCollectionSync<Guid, Tag>[] tagCollection)
            {
            _tagCollection = tagCollection;
            }

        protected override void DisposeObject()
            {
            if (_tagCollection != null)
                {
                // Only the reference is dropped; the collections keep their tags, and this class
                // attached no event handlers that would need removing.
                _tagCollection = null;
                }
            base.DisposeObject();
            }

            #endregion

            /// <summary>
            /// Returns the array itself rather than a copy, so replacing a slot changes which
            /// collection later results reach.
            /// </summary>
            public IListCollectionSync<Guid, Tag>[] Tags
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

        protected override void OnDocumentChanging()
            {
            base.OnDocumentChanging();
            }

        protected override void OnDocumentChanged()
            {
            // Every collection is cleared, so the old document's tags disappear before the new
            // fetch ends.
            foreach (IListCollectionSync<Guid, Tag> tagCollection in _tagCollection)
                {
                tagCollection.Clear();
                }
            _deltaRecord = null;
            if (LinkerDocument != null)
                {
                StartFetchDeltaTags(true, false);
                }
            base.OnDocumentChanged();
            }

        void StartFetchDeltaTags(bool bFullLoad, bool syncItems)
            {
            if (!HaveDocument)
                {
                return;
                }

            // When no fetch is running, a full load clears the marker and fetches everything; a
            // refresh continues from _deltaRecord.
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
                // A refresh during a running fetch is dropped, while a full load cancels that
                // fetch and sets _bReprocess so that the load restarts.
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
            // Queues the result handling on the application's dispatcher.
            Application.Current.Dispatcher.BeginInvoke(del, tracker);
            }

        /// <summary>
        /// A completion that arrives after DisposeObject ran finds _tagCollection set to null
        /// and is ignored.
        /// </summary>
        void SyncFetchTagUpdatesComplete(ITracker<FetchDeltaTagsResult> tracker)
            {
            // A completion from a tracker that is no longer current is dropped as well.
            if (tracker != _trackerLoad || _tagCollection == null)
                {
                return;
                }

            // Cleared first, so that the restart below can start a new fetch.
            _trackerLoad = null;

            // A full load cancelled this fetch, so its result is dropped and the full load runs.
            if (_bReprocess)
                {
                StartFetchDeltaTags(true, false);
                return;
                }

            FetchDeltaTagsResult result = tracker.Result;
            switch(result.Change)
                {
                case DeltaChange.Cleared:
                    {
                    foreach(IListCollectionSync<Guid,Tag> tagCollection in _tagCollection)
                        {
                        tagCollection.Clear();
                        }
                    break;
                    }
                case DeltaChange.Reload:
                    {
                    foreach (IListCollectionSync<Guid, Tag> tagCollection in _tagCollection)
                        {
                        // Every collection is loaded from the same TagsUpdate result.
                        tagCollection.Load(result.TagsUpdate);
                        }
                    break;
                    }
                case DeltaChange.Partial:
                    {
                    foreach (IListCollectionSync<Guid, Tag> tagCollection in _tagCollection)
                        {
                        // The delegate calls UpdateFrom on its second argument, passing its first;
                        // removals then follow for each collection in turn.
                        tagCollection.Update(result.TagsUpdate, (Tag s, Tag d) => { d.UpdateFrom(s); });
                        tagCollection.Remove(result.TagsDelete);
                        tagCollection.RemoveNot(result.TagsSync);
                        }
                    break;
                    }
                }
            // Stored after every applied result, so the next refresh fetches only the changes made
            // since this one.
            _deltaRecord = result.ChangeMonitor;
            }

        }
}

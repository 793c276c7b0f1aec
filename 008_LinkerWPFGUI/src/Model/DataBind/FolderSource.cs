/*
 * Keeps a SelectFolderTree in step with the current document's folder storage. A document change
 * clears the tree and starts a full fetch, while StartRefresh asks for the changes since the last
 * DeltaRecord. Fetches run through LinkerDocument.AsyncRead, and their completions are queued to
 * the WPF dispatcher. A result is applied only if its tracker is still held in _trackerLoad. Adds
 * and updates go straight to storage, whereas a delete removes the folder from the tree, collects
 * the removed folders through the TreeChanged handler, and hands them to AsyncUpdate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Linker.Engine.Actions.ReadDelta;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Collection;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

namespace Linker.WPFGUI.Model.DataBind
{
    public class FolderSource:DocumentSource
        {
        #region Init
        private SelectFolderTree _folderTree;
            /// <summary>
            /// Non-null only while DeleteFolder runs; the TreeChanged handler adds removed folders
            /// to it during that window.
            /// </summary>
            private List<Folder> _listDelete;
            /// <summary>
            /// The tracker of the fetch in flight, or null when no fetch is running; at most one
            /// fetch is started at a time.
            /// </summary>
            private ITracker _trackerLoad;
            /// <summary>
            /// Set when a full load cancels a running fetch, so that the fetch's completion starts
            /// the full load instead of applying its data.
            /// </summary>
            private bool _bReprocess;
            /// <summary>
            /// The change marker from the last applied result; a null value makes the next fetch
            /// ask for everything.
            /// </summary>
            private DeltaRecord _deltaRecord;

            public FolderSource(SelectFolderTree folderTree)
            {
            _folderTree = folderTree;
            // These handlers are detached in DisposeObject; until then, the tree holds references
            // back to this source.
            _folderTree.TreeChanged += _folderTree_TreeChanged;
            _folderTree.TreeLeafOpening += _folderTree_TreeLeafOpening;
            }

        protected override void DisposeObject()
            {
            if(_folderTree!=null)
                {
                _folderTree.TreeChanged -= _folderTree_TreeChanged;
                _folderTree.TreeLeafOpening -= _folderTree_TreeLeafOpening;
                _folderTree = null;
                }
            base.DisposeObject();
            }

            #endregion

        public void StartRefresh(bool syncItems)
            {
            StartFetchDeltaFolders(false, syncItems);
            }

        public void AddFolder(Folder folderAdd)
            {
            // This only writes to storage; the tree itself is not changed here.
            LinkerDocument.LinkerStorage.FolderStorage.AddItem(folderAdd.ParentID, folderAdd);
            }

        public void UpdateFolder(Folder folderUpdate)
            {
            LinkerDocument.LinkerStorage.FolderStorage.UpdateItem(folderUpdate);
            }

        public void DeleteFolder(Folder folder)
            {
            // The list must exist before Remove is called, because removals reported through
            // TreeChanged are collected only while it is non-null.
            _listDelete = new List<Folder>();
            _folderTree.Remove(folder);
            if(_listDelete!=null)
                {
                // The collected folders are deleted from storage in the background, with no
                // completion callback.
                LinkerDocument.AsyncUpdate.StartFolderDelete(_listDelete, null);
                _listDelete = null;
                }
            }

        protected override void OnDocumentChanging()
            {
            base.OnDocumentChanging();
            }

        protected override void OnDocumentChanged()
            {
            // Drops the old document's folders and forgets its change marker, so the fetch that
            // follows is a full one.
            _folderTree.Children.Clear();
            _deltaRecord = null;
            if(LinkerDocument!=null)
                {
                StartFetchDeltaFolders(true, false);
                }
            base.OnDocumentChanged();
            }


        void _folderTree_TreeLeafOpening(BoundTreeRootSync<Guid, Folder> sender, BoundTreeLeafSyncOpeningEventArgs<Guid, Folder> args)
            {
            }

        void _folderTree_TreeChanged(BoundTreeRootSync<Guid, Folder> sender, BoundTreeSyncChangeEventArgs<Guid, Folder> args)
            {
            switch (args.ChangeAction)
                {
                case (CollectionChangeAction.Remove|CollectionChangeAction.Clear):
                    {
                    if (_listDelete != null)
                        {
                        // Records the model of the removed node so that DeleteFolder can pass it
                        // to the background delete.
                        _listDelete.Add(args.Item.Model);
                        }
                    break;
                    }
                }
            }


        void StartFetchDeltaFolders(bool bFullLoad, bool syncItems)
            {
            // Without a document there is no storage to read, so no fetch starts.
            if (!HaveDocument)
                {
                return;
                }

            if (_trackerLoad == null)
                {
                // When no fetch is running, a full load clears the marker and fetches from
                // scratch; a refresh fetches the changes since _deltaRecord.
                if (bFullLoad)
                    {
                    _deltaRecord = null;
                    }
                _bReprocess = false;
                _trackerLoad = LinkerDocument.AsyncRead.StartFetchDeltaFolders(_deltaRecord, syncItems, AsyncFetchDeltaFoldersComplete);
                }
            else
                {
                // While a fetch is running, a plain refresh request is dropped. A full load
                // cancels the running fetch and sets _bReprocess so that its completion restarts
                // the load.
                if (bFullLoad)
                    {
                    _trackerLoad.Cancel();
                    _bReprocess = true;
                    }
                }
            }

        void AsyncFetchDeltaFoldersComplete(ITracker<FetchDeltaFoldersResult> tracker)
            {
            Action<ITracker<FetchDeltaFoldersResult>> del = SyncFetchDeltaFoldersComplete;
            // BeginInvoke queues SyncFetchDeltaFoldersComplete on the application's dispatcher
            // instead of running it on the calling thread.
            Application.Current.Dispatcher.BeginInvoke(del, tracker);
            }

        void SyncFetchDeltaFoldersComplete(ITracker<FetchDeltaFoldersResult> tracker)
            {
            // A completion that arrives after disposal finds _folderTree set to null and is
            // ignored.
            if(_folderTree==null)
                {
                return;
                }

            // A completion from any tracker other than the current one is stale and is dropped.
            if (tracker != _trackerLoad)
                {
                return;
                }

            // Cleared first, so that the StartFetchDeltaFolders call below sees no fetch running
            // and can start a new one.
            _trackerLoad = null;

            // A full load cancelled this fetch, so its result is dropped and the full load runs.
            if(_bReprocess)
                {
                StartFetchDeltaFolders(true, false);
                return;
                }

            FetchDeltaFoldersResult result = tracker.Result;
            switch(result.Change)
                {
                case DeltaChange.Cleared:
                    {
                    _folderTree.Children.Clear();
                    break;
                    }
                case DeltaChange.Reload:
                    {
                    // Reload replaces the tree's contents with the fetched folders and uses no
                    // merge delegate.
                    _folderTree.Load(result.FoldersUpdate, null);
                    break;
                    }
                case DeltaChange.Partial:
                    {
                    // Partial merges each updated folder through UpdateFrom, removes the folders
                    // in FoldersDelete, and then passes FoldersSync to RemoveNot.
                    _folderTree.Load(result.FoldersUpdate, (Folder s, Folder d) => { d.UpdateFrom(s); });
                    _folderTree.Remove(result.FoldersDelete);
                    _folderTree.RemoveNot(result.FoldersSync);
                    break;
                    }
                }
            // The new change marker is stored after every result that gets this far, so the next
            // StartRefresh asks only for later changes.
            _deltaRecord = result.ChangeMonitor;
            }

        }
}

/*
 * Presents a document's folders as a selectable tree and drives every folder operation on it.
 * Toolbar and menu actions resolve their target node from the command parameter or the current
 * selection, check the document's capabilities, optionally ask for confirmation or a destination,
 * and then start an asynchronous update or read on the document. Renaming and adding share one
 * edit cycle: BeginEdit clones the folder, the name is edited on the clone, and EndEdit copies it
 * back and pushes it to the folder source. Tree event handlers are detached before each document
 * switch and reattached after it, so only the current document's tree raises them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Helper;
using Linker.Engine.Model;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.FolderSelect;
using Linker.WPFGUI.WindowViewModel.FolderSelect.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
    public class LinkSourceViewModelFolders : LinkerDocumentViewModel, ISourceLinkFolders, ISourceLink, IRefreshable, IDropable
    {
        #region Constructor

        /// <summary>
        /// Keeps the parent view model so selection changes can be reported to it. The folder
        /// source is built over the same tree instance and only gets a document in
        /// OnDocumentChanged. The registration lets a browser-list refresh message reset the cached
        /// browser actions.
        /// </summary>
        public LinkSourceViewModelFolders(LinkSourceViewModel linkSourceViewModel)
            : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            _selectFolderTree = new SelectFolderTree();
            _folderSource = new FolderSource(_selectFolderTree);

            // Listeners
            Zone.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);
        }

        /// <summary>
        /// The base class is disposed first. The folder source is then released and set to null, so
        /// a second dispose call skips it.
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();

            // Tell the folder source to remove its listeners
            _folderSource?.Dispose();
            _folderSource = null;
        }

        #endregion

        #region operations

        /// <summary>
        /// Runs while the old document is still set, so the handlers are removed only if they were
        /// added, matching the null check in OnDocumentChanged. Without this, each document switch
        /// would add another copy of each handler.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            if (LinkerDocument != null)
            {
                _selectFolderTree.CurrentNodeChanged -= _selectFolderTree_NodeChanged;
                _selectFolderTree.BeginEdit -= _selectFolderTree_BeginEdit;
                _selectFolderTree.EndEdit -= _selectFolderTree_EndEdit;
            }

            base.OnDocumentChanging();
        }

        /// <summary>
        /// The folder source gets the new document before the handlers are attached. When the
        /// document is null, the handlers stay detached, so tree events cause no edits or selector
        /// messages.
        /// </summary>
        protected override void OnDocumentChanged()
        {
            // Change browse streams and selector tree
            _folderSource.LinkerDocument = LinkerDocument;

            if (LinkerDocument != null)
            {
                _selectFolderTree.CurrentNodeChanged += _selectFolderTree_NodeChanged;
                _selectFolderTree.BeginEdit += _selectFolderTree_BeginEdit;
                _selectFolderTree.EndEdit += _selectFolderTree_EndEdit;
                _selectFolderTree.ExpandFirstLayers(1);
            }

            // Notify
            RaisePropertyChanged("Folders");
            _selectFolderTree.IsSelected = true;

            // Base processing
            base.OnDocumentChanged();
        }

        #endregion

        #region Folder View

        public SelectFolderTree Folders => _selectFolderTree;

        /// <summary>
        /// Null when there is no tree or no selected node.
        /// </summary>
        public Folder FolderSelected => _selectFolderTree?.SelectedNode?.Model;

        /// <summary>
        /// Holds the clone made in BeginEdit, not the folder in the tree. Assigning it also loads
        /// the name field directly, so FolderNameEditing starts from the clone's name.
        /// </summary>
        public Folder FolderEditing
        {
            get => _folderEditing;
            set
            {
                SetAndNotify(ref _folderEditing, value, "_folderEditing");
                _folderNameEditing = _folderEditing?.Name;
            }
        }

        /// <summary>
        /// The setter cleans the text with FolderHelper first and writes the result into the clone,
        /// so the tree's folder keeps its old name until EndEdit copies the clone back.
        /// </summary>
        public string FolderNameEditing
        {
            get => _folderNameEditing;
            set
            {
                value = FolderHelper.CleanFolderNameEdit(value);
                _folderEditing.Name = value;
                SetAndNotify(ref _folderNameEditing, value, "FolderNameEditing");
            }
        }

        /// <summary>
        /// Uses GetPath(true) on the selected node, and an empty string when nothing is selected.
        /// </summary>
        public string SelectionPath => _selectFolderTree.SelectedNode != null ? _selectFolderTree.SelectedNode.GetPath(true) : string.Empty;

        /// <summary>
        /// Built on first read and cached until Handler_MsgRefreshBrowsers clears it. Each
        /// installed browser becomes an action bound to the browser-aware ActionLinkOpen and
        /// CanLinkOpen overloads, so choosing one opens the folder's links with that browser.
        /// </summary>
        public List<BrowserSourceAction> BrowsersAvailable
        {
            get
            {
                if (_browsersAvailable == null)
                {
                    var browserManager = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();

                    // Converts BrowserEntry to an action block
                    _browsersAvailable = browserManager.InstalledBrowsers.Select(brw => new BrowserSourceAction(brw, ActionLinkOpen, CanLinkOpen)).ToList();
                }

                return _browsersAvailable;
            }
        }

        /// <summary>
        /// A null or empty name selects the tree itself, which is a node as well. Any other name
        /// goes through GotoBestPath. The result is false only when that lookup returns no node,
        /// and then the selection is left unchanged.
        /// </summary>
        public bool MoveTo(string folderName)
        {
            BoundTreeLeafSync<Guid, Folder> treeItem;

            // Blank brings back the first node
            if (string.IsNullOrEmpty(folderName))
            {
                treeItem = _selectFolderTree;
            }
            else
            {
                treeItem = _selectFolderTree.GotoBestPath(folderName);
            }

            if (treeItem != null)
            {
                treeItem.IsSelected = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// On cancel, the clone is dropped before the tree stops editing. If an EndEdit event
        /// follows, its handler sees a null clone and discards the changes, and it removes the node
        /// if it was just added.
        /// </summary>
        public void CloseEdit(bool bSave)
        {
            if (!bSave)
            {
                _folderEditing = null;
            }

            _selectFolderTree?.StopEdit();
        }

        /// <summary>
        /// A name that is blank or only whitespace is rejected. Otherwise, the clone's name is
        /// looked up among the children of its parent. For example, renaming "Work" to "Home" next
        /// to an existing "Home" fails because the match has a different ID. Keeping the name
        /// "Work" passes because the match is the folder itself.
        /// </summary>
        public bool CanSaveEdit()
        {
            if (string.IsNullOrWhiteSpace(_folderEditing?.Name))
            {
                return false;
            }

            // Exist
            var folderParent = _selectFolderTree.LocateID(_folderEditing.ParentID);
            var existingFolder = folderParent.Children.Find(_folderEditing.Name);
            return existingFolder == null || existingFolder.Model.ID == _folderEditing.ID;
        }

        #region Drag&Drop (IDropableElement)

        /// <summary>
        /// Moves are always accepted as a drop effect. Whether the drop is allowed at all is
        /// decided by CanDropData.
        /// </summary>
        public bool DropSupportsMove()
        {
            return true;
        }

        /// <summary>
        /// Checks the same conditions as CanDropData, except the data check. The drop target's
        /// LeafPath becomes the destination of the exchange, so dropped data lands in the folder
        /// under the cursor.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            // Validate
            if (element is not BoundTreeLeafSync<Guid, Folder> folder) return;

            // Accept
            InteractiveExchange.StartExchange(dataObject, LinkerDocument, folder.LeafPath);
        }

        /// <summary>
        /// True only for an updatable document, a target that is a folder node, and data the
        /// exchange recognises.
        /// </summary>
        public bool CanDropData(IDataObject dataObject, IDropableElement element)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return (element is BoundTreeLeafSync<Guid, Folder>) && InteractiveExchange.HasExchangeData(dataObject);
        }

        #endregion

        #endregion

        #region Commands - Data

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings reuse one
        /// instance. The Can methods are called with the same parameter that is passed to the
        /// action.
        /// </summary>
        public ICommand CommandAddFolder => _relayCmdAddFolder ??= new RelayCommand(ActionAddFolder, CanAddFolder);

        public ICommand CommandEditFolder => _relayCmdEditFolder ??= new RelayCommand(ActionEditFolder, CanEditFolder);

        public ICommand CommandDeleteFolder => _relayCmdDeleteFolder ??= new RelayCommand(ActionDeleteFolder, CanDeleteFolder);

        public ICommand CommandMoveFolderToParent =>
            _relayCmdMoveFolderToParent ??= new RelayCommand(ActionMoveFolderToParent, CanMoveFolderToParent);

        public ICommand CommandCopyFolderToFolder =>
            _relayCmdCopyFolderToFolder ??= new RelayCommand(ActionCopyFolderToFolder, CanCopyFolderToFolder);

        public ICommand CommandMoveFolderToFolder =>
            _relayCmdMoveFolderToFolder ??= new RelayCommand(ActionMoveFolderToFolder, CanMoveFolderToFolder);

        public ICommand CommandCopyLocationToConstruct =>
            _relayCmdCopyLocationToConstruct ??= new RelayCommand(ActionCopyLocationToConstruct, CanCopyLocationToConstruct);

        public ICommand CommandMoveLocationToConstruct =>
            _relayCmdMoveLocationToConstruct ??= new RelayCommand(ActionMoveLocationToConstruct, CanMoveLocationToConstruct);

        public ICommand CommandMergeFoldersChildren =>
            _relayCmdMergeFoldersChildren ??= new RelayCommand(ActionMergeFoldersChildren, CanMergeFoldersChildren);

        public ICommand CommandMergeFolderIntoParent =>
            _relayCmdMergeFolderIntoParent ??= new RelayCommand(ActionMergeFolderIntoParent, CanMergeFolderIntoParent);

        public ICommand CommandMergeFolderToFolder =>
            _relayCmdMergeFolderToFolder ??= new RelayCommand(ActionMergeFolderToFolder, CanMergeFolderToFolder);

        public ICommand CommandRemoveEmptyFolders => _relayCmdRemoveEmptyFolders ??= new RelayCommand(ActionRemoveEmptyFolders, CanRemoveEmptyFolders);

        public ICommand CommandRemoveDuplicateFolders =>
            _relayCmdRemoveDuplicateFolders ??= new RelayCommand(ActionRemoveDuplicateFolders, CanRemoveDuplicateFolders);

        /// <summary>
        /// Save is enabled only while CanSaveEdit passes, that is, when the edited name is not
        /// blank and does not clash with a sibling.
        /// </summary>
        public ICommand CommandFolderSave => _cmdFolderSave ??= new RelayCommand(ActionFolderSave, CanFolderSave);

        public ICommand CommandFolderSaveCancel => _cmdFolderSaveCancel ??= new RelayCommand(ActionFolderSaveCancel);

        /// <summary>
        /// Takes no browser, so the fetch is started without a browser identity.
        /// </summary>
        public ICommand CommandLinkOpen => _cmdLinkOpen ??= new RelayCommand(ActionLinkOpen, CanLinkOpen);

        #endregion

        #region Command Actions

        /// <summary>
        /// When the parameter is not a folder node and nothing is selected, the new folder goes
        /// under the tree's root. The flag marks the node as a placeholder so that cancelling its
        /// first edit removes it in EndEdit.
        /// </summary>
        private void ActionAddFolder(object objParams)
        {
            var folderParent = ResolveContextFolder(objParams);
            folderParent ??= _selectFolderTree;

            // Add default item and call edit
            var folderNew = folderParent.Children.AddNextName("New Folder");
            _newFolder = true;
            folderNew.IsExpanded = true;
            folderNew.IsEditing = true;
        }

        /// <summary>
        /// Needs an updatable document and a resolvable node. A parameter that is not a folder node
        /// yields null here, so the command is disabled.
        /// </summary>
        private bool CanAddFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            // Validate
            var folderParent = ResolveContextFolder(objParams);
            if (folderParent == null)
                return false;

            return true;
        }

        /// <summary>
        /// Marks the edit as a rename, so cancelling it keeps the node.
        /// </summary>
        private void ActionEditFolder(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);
            treeItem.IsEditing = true;
            _newFolder = false;
        }

        private bool CanEditFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// The confirmation is sent synchronously, and Proceed is read right after SendOne returns,
        /// so the receiver must answer during the call. The deletion itself goes through the folder
        /// source, not through the document's async update.
        /// </summary>
        private void ActionDeleteFolder(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            // Confirm
            var msgMsgActionConfirmSingle = new MsgActionConfirmSingle
            {
                Name = "Confirm Delete", Message = "Are you sure you want to delete the folder '" + treeItem.Name + "'?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgMsgActionConfirmSingle);
            if (!msgMsgActionConfirmSingle.Proceed) return;

            // Dependent on selected
            _folderSource.DeleteFolder(treeItem.Model);
        }

        /// <summary>
        /// The capability checked here is CanView, where the other data commands check CanUpdate.
        /// </summary>
        private bool CanDeleteFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// The destination is the path of the node's parent. CanMoveFolderToParent has already
        /// required a parent whose ID is not Guid.Empty.
        /// </summary>
        private void ActionMoveFolderToParent(object objParams)
        {
            var treeItemMove = ResolveContextFolder(objParams);

            // Get path
            string folderDest = null;
            folderDest = treeItemMove.Parent.GetPath();

            if (folderDest != null)
            {
                LinkerDocument.AsyncUpdate.StartFolderMove(treeItemMove.Model, folderDest, null);
            }
        }

        private bool CanMoveFolderToParent(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItemMove = ResolveContextFolder(objParams);

            return HaveParentFolder(treeItemMove);
        }

        /// <summary>
        /// FetchDestFolderPath returns null when the dialog is cancelled or the target is inside
        /// the source, and in that case nothing is started.
        /// </summary>
        private void ActionCopyFolderToFolder(object objParams)
        {
            var treeItemMove = ResolveContextFolder(objParams);

            // Get path
            string folderDest = null;
            folderDest = FetchDestFolderPath(treeItemMove, "copy");

            if (folderDest != null)
            {
                LinkerDocument.AsyncUpdate.StartFolderCopy(treeItemMove.Model, folderDest, null);
            }
        }

        private bool CanCopyFolderToFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        private void ActionMoveFolderToFolder(object objParams)
        {
            var treeItemMove = ResolveContextFolder(objParams);

            // Get path
            string folderDest = null;
            folderDest = FetchDestFolderPath(treeItemMove, "move");

            if (folderDest != null)
            {
                LinkerDocument.AsyncUpdate.StartFolderMove(treeItemMove.Model, folderDest, null);
            }
        }

        private bool CanMoveFolderToFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// Sends the folder's full path to the construct location with false as the flag. The move
        /// variant passes true after confirmation.
        /// </summary>
        private void ActionCopyLocationToConstruct(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            LinkerDocument.AsyncUpdate.StartConstructLocationPush(treeItem.GetPath(true), false, null);
        }

        private bool CanCopyLocationToConstruct(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// The confirmation text says links are transferred and the folder deleted. This is the
        /// only difference from the copy command, apart from the true flag.
        /// </summary>
        private void ActionMoveLocationToConstruct(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            // Confirm
            var msgMsgActionConfirmSingle = new MsgActionConfirmSingle
            {
                Name = "Confirm Move",
                Message = "Are you sure you want to move the selected folder to the L.Z.? Note that the links will be transferred and the folder deleted!"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgMsgActionConfirmSingle);
            if (!msgMsgActionConfirmSingle.Proceed) return;

            // Dependent on selected
            LinkerDocument.AsyncUpdate.StartConstructLocationPush(treeItem.GetPath(true), true, null);
        }

        private bool CanMoveLocationToConstruct(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// Only the descendants are collected, not the node itself, and their folders are merged
        /// into the node's own path. A node with no descendants starts no merge. For example, a
        /// node with children "B" and "B/C" merges both into the node.
        /// </summary>
        private void ActionMergeFoldersChildren(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            var foldersAll = new List<Folder>();

            var folderDest = string.Empty;
            folderDest = treeItem.GetPath(true);
            foldersAll.AddRange(treeItem.AllSubItems()
                .Select(treeLeaf => { return treeLeaf.Model; }));

            if (foldersAll.Count > 0)
            {
                LinkerDocument.AsyncUpdate.StartFolderMerge(foldersAll, folderDest);
            }
        }

        /// <summary>
        /// HaveChildFolders requires the node to have both a parent and children, so a node without
        /// a parent is never offered this merge.
        /// </summary>
        private bool CanMergeFoldersChildren(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return HaveChildFolders(treeItem);
        }

        /// <summary>
        /// The list starts with the node itself, followed by all of its descendants. The
        /// destination comes from GetPath() without the true argument that the other commands pass.
        /// </summary>
        private void ActionMergeFolderIntoParent(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            var foldersAll = new List<Folder>();

            var folderDest = string.Empty;
            folderDest = treeItem.GetPath();
            foldersAll.Add(treeItem.Model);
            foldersAll.AddRange(treeItem.AllSubItems()
                .Select(treeLeaf => { return treeLeaf.Model; }));

            if (foldersAll.Count > 0)
            {
                LinkerDocument.AsyncUpdate.StartFolderMerge(foldersAll, folderDest);
            }
        }

        private bool CanMergeFolderIntoParent(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return HaveParentFolder(treeItem);
        }

        /// <summary>
        /// The destination is chosen through the dialog before anything is collected. The merged
        /// set is the node plus all of its descendants, as in the merge into the parent.
        /// </summary>
        private void ActionMergeFolderToFolder(object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            var foldersAll = new List<Folder>();

            // Get path
            var folderDest = string.Empty;
            folderDest = FetchDestFolderPath(treeItem, "merge");

            if (folderDest != null)
            {
                foldersAll.Add(treeItem.Model);
                foldersAll.AddRange(treeItem.AllSubItems()
                    .Select(treeLeaf => { return treeLeaf.Model; }));

                if (foldersAll.Count > 0)
                {
                    LinkerDocument.AsyncUpdate.StartFolderMerge(foldersAll, folderDest);
                }
            }
        }

        private bool CanMergeFolderToFolder(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            var treeItem = ResolveContextFolder(objParams);

            return IsEditableFolder(treeItem);
        }

        /// <summary>
        /// Asks for confirmation and then starts a document-wide pass. The selected node plays no
        /// part.
        /// </summary>
        private void ActionRemoveEmptyFolders(object objParams)
        {
            // Confirm
            var msgMsgActionConfirmSingle = new MsgActionConfirmSingle
            {
                Name = "Confirm Remove Empty", Message = "Are you sure you want to remove all folders with no links or sub-folders?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgMsgActionConfirmSingle);
            if (!msgMsgActionConfirmSingle.Proceed) return;

            // Dependent on selected
            LinkerDocument.AsyncUpdate.StartFolderRemoveEmpty();
        }

        private bool CanRemoveEmptyFolders(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works the same way as removing empty folders: a confirmation, then a document-wide merge
        /// of folders with duplicate names.
        /// </summary>
        private void ActionRemoveDuplicateFolders(object objParams)
        {
            // Confirm
            var msgMsgActionConfirmSingle = new MsgActionConfirmSingle
            {
                Name = "Confirm Remove Duplicate", Message = "Are you sure you want to merge all folders with duplicate names?"
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgMsgActionConfirmSingle);
            if (!msgMsgActionConfirmSingle.Proceed) return;

            // Dependent on selected
            LinkerDocument.AsyncUpdate.StartFolderRemoveDuplicate();
        }

        private bool CanRemoveDuplicateFolders(object objParams)
        {
            // Supported
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return true;
        }

        private void ActionFolderSave(object obj)
        {
            CloseEdit(true);
        }

        private bool CanFolderSave(object obj)
        {
            return CanSaveEdit();
        }

        private void ActionFolderSaveCancel(object obj)
        {
            CloseEdit(false);
        }

        private void ActionLinkOpen(object objParams)
        {
            ActionLinkOpen(null, objParams);
        }

        private bool CanLinkOpen(object objParams)
        {
            return CanLinkOpen(null, objParams);
        }

        // Private control
        private void ActionLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            // Gather all source items
            var selection = new SourceSelection(treeItem.Model, treeItem.GetPath(true));
            var max = AppFacilities.UserSettings.GetValue("Browser/MaxOpen", 10);

            // Create the request
            LinkerDocument.AsyncRead.StartFetchBrowseLinks(selection, max, browserEntry?.Identity, AsyncFetchBrowseLinksComplete);
        }

        /// <summary>
        /// The completion callback only queues SyncFetchBrowseLinksComplete on the WPF dispatcher
        /// with BeginInvoke, so the result is handled on the UI thread whatever thread the callback
        /// arrives on.
        /// </summary>
        private void AsyncFetchBrowseLinksComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.ReadDelta.FetchBrowseLinksResult> trackerResult)
        {
            Action<ITracker<Linker.Engine.Actions.ReadDelta.FetchBrowseLinksResult>> action = SyncFetchBrowseLinksComplete;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(action, trackerResult);
        }

        /// <summary>
        /// When the fetch returns links, their URLs and the browser ID from the result are bubbled
        /// up the zone in one message. An empty result sends nothing, and an exception raised while
        /// reading or sending is swallowed.
        /// </summary>
        private void SyncFetchBrowseLinksComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.ReadDelta.FetchBrowseLinksResult> trackerResult)
        {
            try
            {
                var result = trackerResult.Result;

                if (result.Links.Count > 0)
                {
                    Zone.SendOneBubble(
                        this,
                        new MsgOpenBrowserLinks(result.Links.Select(lv => lv.URL).ToArray().ToArray(), result.BrowserID));
                }
            }
            catch { }
        }

        /// <summary>
        /// The browser parameter is not used, so every browser action is enabled or disabled
        /// together with the node check.
        /// </summary>
        private bool CanLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            var treeItem = ResolveContextFolder(objParams);

            return IsBrowsableFolder(treeItem);
        }

        /// <summary>
        /// The folder-select dialog is shown inline, with the main window's model as its owner. Any
        /// dialog result other than true returns null. A destination under the source is refused
        /// with a message, so for a move of "A" into "A/B", node "B" is under "A" and the result is
        /// null. The action word fills in the message text.
        /// </summary>
        private string FetchDestFolderPath(BoundTreeLeafSync<Guid, Folder> treeItemMove, string action)
        {
            string folderDest = null;

            // Request Items
            var editSource = new FolderSelectParams(LinkerDocument, true, true);
            var resolvedWindow = ViewManager.ShowViewInline<WindowFolderSelectModel>(Zone.Registery.Locate<WindowMainModel>(), re => re.Parameters = editSource);
            if (!(resolvedWindow == true)) return folderDest;

            // Can't move into itself and must have a folder selected
            if (!_selectFolderTree.GotoBestPath(editSource.FolderSelected).IsUnder(treeItemMove))
            {
                folderDest = editSource.FolderSelected;
            }
            else
            {
                var msgMsgShowMessage = new MsgShowMessage
                {
                    Name = "Bad Folder Path",
                    Message = "Cannot " + action + " a folder below itself."
                };
                ZoneApplication.Current.Mediator.SendOne(this, msgMsgShowMessage);
            }

            return folderDest;
        }

        #endregion

        #region Resolve Context

        /// <summary>
        /// Lets every command work from either a context-menu node passed as its parameter or the
        /// current selection. A parameter of any other type becomes null, and each Can method turns
        /// null into false.
        /// </summary>
        private BoundTreeLeafSync<Guid, Folder> ResolveContextFolder(object objParams)
        {
            if (_selectFolderTree == null)
            {
                return null;
            }

            if (objParams == null)
            {
                return _selectFolderTree.SelectedNode;
            }

            return objParams as BoundTreeLeafSync<Guid, Folder>;
        }

        #endregion

        #region Check

        /// <summary>
        /// Accepts any node that has a non-null folder model.
        /// </summary>
        private bool IsBrowsableFolder(BoundTreeLeafSync<Guid, Folder> treeItem)
        {
            if (treeItem == null)
            {
                return false;
            }

            // Can't be blank
            var folder = treeItem.Model;
            if (folder == null)
            {
                return false;
            }

            _ = folder.ID;

            return true;
        }

        /// <summary>
        /// Rejects a null node and any node whose model ID equals Guid.Empty.
        /// </summary>
        private bool IsEditableFolder(BoundTreeLeafSync<Guid, Folder> treeItem)
        {
            if (treeItem == null)
            {
                return false;
            }

            return treeItem.Model?.ID != Guid.Empty;
        }

        /// <summary>
        /// Requires a node with a parent whose model ID is not Guid.Empty.
        /// </summary>
        private bool HaveParentFolder(BoundTreeLeafSync<Guid, Folder> treeItem)
        {
            if (treeItem == null)
            {
                return false;
            }

            if (treeItem.Parent == null)
            {
                return false;
            }

            return treeItem.Parent.Model?.ID != Guid.Empty;
        }

        /// <summary>
        /// A node without a parent is rejected before its children are counted.
        /// </summary>
        private bool HaveChildFolders(BoundTreeLeafSync<Guid, Folder> treeItem)
        {
            if (treeItem == null)
            {
                return false;
            }

            if (treeItem.Parent == null)
            {
                return false;
            }

            return treeItem.Children.Count > 0;
        }

        #endregion

        #region Refreshable

        /// <summary>
        /// Declares that this panel refreshes the Folders element, and gives the refresh frequency
        /// value read by the refresh caller.
        /// </summary>
        DisplayElements IRefreshable.Elements => DisplayElements.Folders;

        int IRefreshable.Frequency => 750;

        /// <summary>
        /// The flag is set only when the Folders bit is present. For example, Folders combined with
        /// another flag gives true, while the other flag alone gives false. The folder source's
        /// StartRefresh is called in both cases.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // Source
            var doFolders = (displayElements & DisplayElements.Folders) == DisplayElements.Folders;

            // Start
            _folderSource.StartRefresh(doFolders);
        }

        #endregion

        #region Selection Changed

        /// <summary>
        /// Process when a node is selected (fires when tree closed or opened as well)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _selectFolderTree_NodeChanged(BoundTreeRootSync<Guid, Folder> sender,
                                                   BoundTreeNodeSyncChangeEventArgs<Guid, Folder> args)
        {
            // Ignored without a document. When the event carries an item, any edit in progress is
            // cancelled without saving before the parent view model is told the selection changed.
            if (!HaveDocument) return;

            // Allow only un-clear or un-edits
            if (args.Item != null)
            {
                CloseEdit(false);

                // Let the main selector know the context has changed
                _linkSourceViewModel.SendSelectorChangedMessage();
            }
        }

        /// <summary>
        /// Process when a node is edited
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void _selectFolderTree_BeginEdit(BoundTreeRootSync<Guid, Folder> sender,
                                                 BoundTreeNodeSyncChangeEventArgs<Guid, Folder> args)
        {
            // Editing source
            FolderEditing = (Folder)args.Item.Model.Clone();
        }

        /// <summary>
        /// A non-null clone means the edit was saved. It is copied into the node's folder, and the
        /// node is then either added or updated in the folder source and a folder refresh is
        /// broadcast. A null clone on a placeholder folder means the add was cancelled, and the
        /// node is removed from its parent. The placeholder flag is cleared on every path.
        /// </summary>
        private void _selectFolderTree_EndEdit(BoundTreeRootSync<Guid, Folder> sender, BoundTreeNodeSyncChangeEventArgs<Guid, Folder> args)
        {
            // Save?
            if (_folderEditing != null)
            {
                // Modified
                var folder = args.Item;
                if (folder != null)
                {
                    // Update
                    folder.Model.UpdateFrom(_folderEditing);

                    // See if reindex required
                    if (folder.Model.IsNew())
                    {
                        // Reindex
                        var itemID = folder.ID;
                        // A new folder is added to the source first. ReIndex then receives the ID
                        // the node had before AddFolder ran.
                        _folderSource.AddFolder(folder.Model);
                        folder.ReIndex(itemID);
                    }
                    else
                    {
                        // Update source
                        _folderSource.UpdateFolder(folder.Model);
                    }

                    // Update
                    Zone.Mediator.SendAll(this, new MsgRefreshView(DisplayElements.Folders));
                }

                // Cleanup
                _folderEditing = null;
            }
            else if (_newFolder)
            {
                args.Item.Parent.Children.Remove(args.Item);
            }

            _newFolder = false;
        }

        #endregion

        #region BrowsersAvailable

        /// <summary>
        /// Clearing the cache and raising the change makes bindings read BrowsersAvailable again,
        /// which rebuilds it from the installed browsers. Returning true reports the message as
        /// handled to the mediator.
        /// </summary>
        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            // Refresh source
            _browsersAvailable = null;
            RaisePropertyChanged("BrowsersAvailable");

            return true;
        }

        #endregion

        #region data

        // db/other
        private readonly LinkSourceViewModel _linkSourceViewModel;

        // Folder
        private readonly SelectFolderTree _selectFolderTree;
        /// <summary>
        /// Not readonly because disposal sets it to null.
        /// </summary>
        private FolderSource _folderSource;
        /// <summary>
        /// The clone being edited. Null when no edit is active or the edit was cancelled.
        /// </summary>
        private Folder _folderEditing;
        private string _folderNameEditing;
        /// <summary>
        /// True between adding a folder and the end of its first edit, so a cancelled add can
        /// remove the placeholder node.
        /// </summary>
        private bool _newFolder;

        // Browsers available
        private List<BrowserSourceAction> _browsersAvailable;

        // Bound commands
        private RelayCommand _relayCmdAddFolder;
        private RelayCommand _relayCmdEditFolder;
        private RelayCommand _relayCmdDeleteFolder;
        private RelayCommand _relayCmdMoveFolderToParent;
        private RelayCommand _relayCmdCopyFolderToFolder;
        private RelayCommand _relayCmdMoveFolderToFolder;
        private RelayCommand _relayCmdCopyLocationToConstruct;
        private RelayCommand _relayCmdMoveLocationToConstruct;
        private RelayCommand _relayCmdMergeFoldersChildren;
        private RelayCommand _relayCmdMergeFolderIntoParent;
        private RelayCommand _relayCmdMergeFolderToFolder;
        private RelayCommand _relayCmdRemoveEmptyFolders;
        private RelayCommand _relayCmdRemoveDuplicateFolders;

        private RelayCommand _cmdFolderSave;
        private RelayCommand _cmdFolderSaveCancel;
        private RelayCommand _cmdLinkOpen;

        #endregion
    }
}

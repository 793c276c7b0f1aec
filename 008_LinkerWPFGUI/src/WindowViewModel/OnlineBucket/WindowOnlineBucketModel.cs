/*
 * View model for a dialog that signs the user in to an online service, lists the buckets they own
 * and those shared with them, and lets them create, rename, delete and link a bucket to the open
 * document and manage its email shares. Setting Parameters creates a sync object from the
 * document's storage and decodes an identity from the supplied token. If no identity can be
 * decoded, it tries a token refresh; otherwise it fetches the bucket list. Every remote call is
 * registered through TaskOpen, continued on the UI scheduler by a matching *Complete handler, and
 * released with TaskClose. HaveTask gates most commands meanwhile, and a successful Done writes
 * the token and linked bucket ID back into Parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Linker.Online.Helper;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Model.Shared.Update;
using Linker.Online.Model.Shared.User;
using Linker.Online.Model.Sync.Passive.Summary;
using Linker.Online.Service;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Sync;
using Linker.Storage.Contract.Model.Sync.Version;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.Helper;
using Linker.WPFGUI.Model.Online;
using Linker.WPFGUI.WindowViewModel.OnlineBucket.Helper;
using Linker.WPFGUI.WindowViewModel.OnlineBucket.Mapper;
using Linker.WPFGUI.WindowViewModel.OnlineBucket.Params;
using Linker.WPFGUI.WindowViewModel.OnlineLogin;
using Linker.WPFGUI.WindowViewModel.OnlineLogin.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.Identity.Client.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.REST.Client.Errors.Shared;
using WelmeLio.Core.REST.Shared.Model;
using WelmeLio.Core.Text.Validation.StringValidators;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace Linker.WPFGUI.WindowViewModel.OnlineBucket
   {
   public class WindowOnlineBucketModel : LinkerWindowViewModel
      {
      #region Variables

      //------------------------------------------------------------
      private OnlineBucketParams _onlineParams;
      /// <summary>
      /// Created from the document's storage when Parameters is set and disposed when the
      /// parameters are replaced; BucketCheckStart reads its version summary for the similarity
      /// comparison.
      /// </summary>
      private IWebLynxSync _webLynxSync;
      private OnlinePage _onlinePage;
      private string _strSyncStatus = string.Empty;
      private string _strSyncStatusReason = string.Empty;
      private string __strLoginMessage = string.Empty;
      private string __strSimilarityMessage = string.Empty;
      private TokenSet _tokenSet;
      private IIdentityContext _identityContext;
      private string _strCurrentFileName = string.Empty;

      /// <summary>
      /// ID of the linked bucket, written back to Parameters on Done; CheckSelectedBucket uses it
      /// to reselect and relink the matching private bucket after a list refresh.
      /// </summary>
      private Guid? _bucketID;
      private BucketItem _bucketLinked;
      private BucketItem _bucketCurrent;

      private string _strBucketNameAdd = string.Empty;
      private readonly SelectBucketsCollection _viewBucketsPrivate;

      private BucketItem _bucketEditing;
      private string _bucketNameEditing = string.Empty;

      private readonly SelectBucketsCollection _viewBucketsShared;

      private string _strShareNameAdd = string.Empty;
      private readonly SelectBucketSharesCollection _viewShares;
      /// <summary>
      /// Share list last fetched from the server for the current bucket; it is the baseline for
      /// GetShareDiff, null means "not loaded", and ShareFetchStart skips the fetch while it is
      /// non-null.
      /// </summary>
      private List<LynxUserShare> _bucketShares;

      private RelayCommand _cmdLogin;
      private RelayCommand _cmdRefresh;
      private RelayCommand _cmdBucketAdd;
      private RelayCommand _cmdBucketsDelete;
      private RelayCommand _cmdBucketEdit;
      private RelayCommand _cmdBucketSave;
      private RelayCommand _cmdBucketSaveCancel;
      private RelayCommand _cmdBucketLink;
      private RelayCommand _cmdBucketUnlink;
      private RelayCommand _cmdShareAdd;
      private RelayCommand _cmdSharesDelete;
      private RelayCommand _cmdShareSend;
      private RelayCommand _cmdShareReset;

      /// <summary>
      /// In-flight remote tasks; its count is what HaveTask reports, which disables login, refresh,
      /// editing and share commands while any request is running.
      /// </summary>
      private readonly HashSet<Task> _tasksCurrent = new HashSet<Task>();
      /// <summary>
      /// Captured in the field initialiser, so the view model has to be constructed on a thread
      /// with a synchronization context (the UI thread); every ContinueWith uses it so the
      /// *Complete handlers can safely update bound properties and collections.
      /// </summary>
      private readonly TaskScheduler _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
      private readonly EmailValidator _emailValidator = new EmailValidator();

      /// <summary>
      /// Both clients are created lazily on first use and disposed by CloseRemoteClient; the secure
      /// client keeps the identity token it was created with, so it must be closed whenever the
      /// token changes.
      /// </summary>
      private WebLynxOpenClient _remoteClientOpen;
      private WebLynxSecureClient _remoteClientSecure;

      //------------------------------------------------------------
      public WindowOnlineBucketModel()
         {
         // collections
         _viewBucketsPrivate = new SelectBucketsCollection();
         // Each subscription here is removed in DisposeObject; a handler added here without a
         // matching removal would keep this view model reachable from the collections.
         _viewBucketsPrivate.BeginEdit += _viewBucketPrivate_BeginEdit;
         _viewBucketsPrivate.EndEdit += _viewBucketsPrivate_EndEdit;
         _viewBucketsPrivate.SelectionChanged += _viewBucketsPrivate_SelectionChanged;
         _viewBucketsShared = new SelectBucketsCollection();
         _viewBucketsShared.SelectionChanged += _viewBucketsShared_SelectionChanged;
         _viewShares = new SelectBucketSharesCollection();
         _viewShares.SelectionChanged += _viewShares_SelectionChanged;
         }

      protected override void DisposeObject()
         {
         // collections
         _viewBucketsPrivate.BeginEdit -= _viewBucketPrivate_BeginEdit;
         // Detach the same handlers attached in the constructor before tearing down the remote
         // state.
         _viewBucketsPrivate.EndEdit -= _viewBucketsPrivate_EndEdit;
         _viewBucketsPrivate.SelectionChanged -= _viewBucketsPrivate_SelectionChanged;
         _viewBucketsShared.SelectionChanged -= _viewBucketsShared_SelectionChanged;
         _viewShares.SelectionChanged -= _viewShares_SelectionChanged;

         // tasks
         TaskCloseAll();

         // TaskCloseAll above only forgets the tracked tasks; disposing the clients here is what
         // releases the network resources they hold.
         CloseRemoteClient();

         // parameters
         Parameters = null;
         // Goes through the property setter, which disposes the sync object and clears the file
         // name, bucket ID and token.
         base.DisposeObject();
         }

      #endregion
      #region Support Properties

      //------------------------------------------------------------
      public OnlineBucketParams Parameters
         {
         get => _onlineParams;
         set
            {
            // Reassigning the same parameters skips the initialisation but still runs the
            // notifications below, which refresh the bindings.
            if (!Equals(_onlineParams, value))
               {
               // accept parameters
               if (_onlineParams != null)
                  {
                  // dispose existing sync
                  if (_webLynxSync != null)
                     {
                     // The sync object belongs to the previous document's storage, so it is
                     // released before the new parameters are taken.
                     _webLynxSync.Dispose();
                     _webLynxSync = null;
                     }
                  }

               _onlineParams = value;
               if (_onlineParams != null)
                  {
                  // initialize as required
                  _strCurrentFileName = Path.GetFileNameWithoutExtension(_onlineParams.Document.FileName);
                  _bucketID = _onlineParams.BucketID;
                  _tokenSet = _onlineParams.Token;

                  // create sync
                  _webLynxSync = _onlineParams.Document.LinkerStorage.CreateSync();

                  // fetch bucket details as required
                  if (UpdateIdentity() == false)
                     RefreshStart();
                  else
                     BucketFetchStart();
                  }
               else
                  {
                  _strCurrentFileName = null;
                  _bucketID = null;
                  _tokenSet = null;
                  }
               }

            // Raised whether or not the parameters changed, so the status text and login-related
            // bindings always match the current state.
            UpdateSyncStatus();
            RaisePropertyChanged(nameof(CurrentLoginName));
            RaisePropertyChanged(nameof(CurrentFileName));
            RaisePropertyChanged(nameof(LoginButtonName));
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(CanLogin));
            RaisePropertyChanged(nameof(CanEditBucket));
            }
         }

      //------------------------------------------------------------
      public int PageIndex
         {
         // Integer form of CurrentPage for an index binding: 0 is the private page, 1 the shared
         // page and 2 the share page, matching the OnlinePage values.
         get => (int)_onlinePage;
         set => CurrentPage = (OnlinePage)value;
         }

      public OnlinePage CurrentPage
         {
         get => _onlinePage;
         set
            {
            // Entering the share page fetches the current bucket's shares unless they are already
            // cached; UpdateCurrentBucket then takes the selection of the new page, and on the
            // share page it leaves CurrentBucket as it was.
            if (SetAndNotify(ref _onlinePage, value))
               {
               // run task
               switch (_onlinePage)
                  {
                     case OnlinePage.SharePage:
                        ShareFetchStart(CurrentBucket);
                        break;
                  }

               // update
               RaisePropertyChanged(nameof(PageIndex));
               UpdateCurrentBucket();
               }
            }
         }

      /// <summary>
      /// ClaimantCode comes from the identity decoded by UpdateIdentity; without one the fixed text
      /// is shown.
      /// </summary>
      public string CurrentLoginName => _identityContext == null ? "Not logged in" : _identityContext.ClaimantCode;
      public string CurrentFileName => _strCurrentFileName;

      public string SyncStatus
         {
         get => _strSyncStatus;
         set => SetAndNotify(ref _strSyncStatus, value);
         }

      public string SyncStatusReason
         {
         get => _strSyncStatusReason;
         set => SetAndNotify(ref _strSyncStatusReason, value);
         }

      public BucketItem LinkedBucket
         {
         get => _bucketLinked;
         set
            {
            // Linking keeps _bucketID in step (null on unlink), refreshes the status, clears the
            // old similarity figure and, for a non-null bucket, starts a new comparison against
            // the local document.
            if (SetAndNotify(ref _bucketLinked, value))
               {
               _bucketID = _bucketLinked?.ID;
               UpdateSyncStatus();
               RaisePropertyChanged(nameof(CanSync));
               SimilarityMessage = string.Empty;

               // check sync on link
               if (_bucketLinked != null)
                  BucketCheckStart(_bucketLinked.ID);
               }
            }
         }

      public BucketItem CurrentBucket
         {
         get => _bucketCurrent;
         set
            {
            // A different current bucket invalidates the share list, so both the displayed shares
            // and the cached server list are cleared; the share page fetches again when next
            // opened.
            if (SetAndNotify(ref _bucketCurrent, value))
               {
               RaisePropertyChanged(nameof(ShareTitle));
               RaisePropertyChanged(nameof(CanEditShares));
               UpdateSyncStatus();
               ShareReset();
               }
            }
         }

      public string LoginMessage
         {
         get => __strLoginMessage;
         set
            {
            if (SetAndNotify(ref __strLoginMessage, value))
               RaisePropertyChanged(nameof(ShowLoginMessage));
            }
         }

      public bool ShowLoginMessage => !string.IsNullOrEmpty(__strLoginMessage);

      public string SimilarityMessage
         {
         get => __strSimilarityMessage;
         set
            {
            if (SetAndNotify(ref __strSimilarityMessage, value))
               RaisePropertyChanged(nameof(ShowSimilarityMessage));
            }
         }

      public bool ShowSimilarityMessage => !string.IsNullOrEmpty(__strSimilarityMessage);
      public string LoginButtonName => IsLoggedIn ? "Logout" : "Login";
      public string DoneButtonName => HaveTask ? "Stop" : "Done";

      //------------------------------------------------------------
      public string BucketNameAdd
         {
         get => _strBucketNameAdd;
         set => SetAndNotify(ref _strBucketNameAdd, value);
         }

      public SelectBucketsCollection BucketsPrivate => _viewBucketsPrivate;

      public BucketItem BucketEditing
         {
         get => _bucketEditing;
         set
            {
            // The editing name is copied into the backing field without a change notification, so
            // bindings only see it when BucketNameEditing is next raised.
            SetAndNotify(ref _bucketEditing, value);
            _bucketNameEditing = _bucketEditing?.Name;
            }
         }

      public string BucketNameEditing
         {
         get => _bucketNameEditing;
         set
            {
            // The helper's cleaned text is what is stored; _bucketEditing must be non-null here,
            // otherwise the next line throws.
            value = BucketHelper.CleanBucketNameEdit(value); // change it
            _bucketEditing.Name = value;
            SetAndNotify(ref _bucketNameEditing, value);
            }
         }

      public SelectBucketsCollection BucketsShared => _viewBucketsShared;

      /// <summary>
      /// For a current bucket named Docs this yields 'Docs' Shares; with no current bucket just
      /// Shares.
      /// </summary>
      public string ShareTitle => _bucketCurrent != null ? $"'{_bucketCurrent.Name}' Shares" : "Shares";
      public string ShareNameAdd
         {
         get => _strShareNameAdd;
         set => SetAndNotify(ref _strShareNameAdd, value);
         }

      public SelectBucketSharesCollection Shares => _viewShares;

      //------------------------------------------------------------
      public InvertableBool IsLoggedIn => _identityContext != null;
      public InvertableBool CanLogin => !IsLoggedIn && !HaveTask && _bucketEditing == null;
      public InvertableBool CanSync => _identityContext != null && _bucketLinked != null;
      public InvertableBool CanEditBucket => IsLoggedIn && !HaveTask && _bucketEditing == null;
      /// <summary>
      /// Shares can only be edited for a bucket the user owns and while no bucket rename is in
      /// progress.
      /// </summary>
      public InvertableBool CanEditShares => IsLoggedIn && _bucketEditing == null && _bucketCurrent != null && _bucketCurrent.IsOwner;
      public InvertableBool HaveTask => _tasksCurrent.Count > 0;

      #endregion
      #region Operation Support

      //------------------------------------------------------------
      public bool? CompleteOperation(string parameter)
         {
         // Cancel disposes the clients and returns false without writing anything back; Done and
         // any other parameter fall through to the checks below.
         switch (parameter)
            {
               case "Done":
                  break;
               case "Cancel":
                  CloseRemoteClient();
                  return false;
            }

         // stop running tasks first
         if (HaveTask)
            {
            // While requests are running the button reads Stop; disposing the clients and
            // returning false leaves the dialog open and the parameters untouched.
            CloseRemoteClient();
            return false; // don't close
            }

         // update return params on success
         UpdateReturnParams();
         // Only this path copies the current token and linked bucket ID back into Parameters.
         return true;
         }

      public bool CanCompleteOperation(string parameter)
         {
         // Every parameter, known or not, can complete.
         switch (parameter)
            {
               case "Done":
                  return true;
               case "Cancel":
                  return true;
               default:
                  return true;
               }
         }

      #endregion
      #region Commands

      //------------------------------------------------------------
      public RelayCommand CommandLogin => _cmdLogin ?? (_cmdLogin = new RelayCommand(ActionLogin, ActionCanLogin));
      public RelayCommand CommandRefresh => _cmdRefresh ?? (_cmdRefresh = new RelayCommand(ActionRefresh, ActionCanRefresh));
      public ICommand CommandBucketAdd => _cmdBucketAdd ?? (_cmdBucketAdd = new RelayCommand(ActionBucketAdd, CanBucketAdd));
      public ICommand CommandBucketDelete => _cmdBucketsDelete ?? (_cmdBucketsDelete = new RelayCommand(ActionBucketsDelete, CanBucketsDelete));
      public ICommand CommandBucketEdit => _cmdBucketEdit ?? (_cmdBucketEdit = new RelayCommand(ActionBucketEdit, CanBucketEdit));
      public ICommand CommandBucketSave => _cmdBucketSave ?? (_cmdBucketSave = new RelayCommand(ActionBucketSave, CanBucketSave));
      public ICommand CommandBucketSaveCancel => _cmdBucketSaveCancel ?? (_cmdBucketSaveCancel = new RelayCommand(ActionBucketSaveCancel));
      public ICommand CommandBucketLink => _cmdBucketLink ?? (_cmdBucketLink = new RelayCommand(ActionBucketLink, CanBucketLink));
      public ICommand CommandBucketUnlink => _cmdBucketUnlink ?? (_cmdBucketUnlink = new RelayCommand(ActionBucketUnlink, CanBucketUnlink));

      public ICommand CommandShareAdd => _cmdShareAdd ?? (_cmdShareAdd = new RelayCommand(ActionShareAdd, CanShareAdd));
      public ICommand CommandShareDelete => _cmdSharesDelete ?? (_cmdSharesDelete = new RelayCommand(ActionSharesDelete, CanSharesDelete));
      public ICommand CommandSharesSend => _cmdShareSend ?? (_cmdShareSend = new RelayCommand(ActionShareSend, CanShareSend));
      public ICommand CommandSharesReset => _cmdShareReset ?? (_cmdShareReset = new RelayCommand(ActionShareReset, CanShareReset));

      //------------------------------------------------------------
      private void ActionLogin(object objParams)
         {
         // Logging in shows the login view inline with a copy of the stored endpoint, user name
         // and token; only a true result copies the new user name and token back and decodes the
         // identity.
         if (!IsLoggedIn)
            {
            // login
            OnlineLoginParams loginParams = new OnlineLoginParams(_onlineParams.Document);
            loginParams.AuthenticationEndPoint = _onlineParams.AuthenticationEndPoint;
            loginParams.UserName = _onlineParams.UserName;
            loginParams.Token = _onlineParams.Token;
            if (ViewManager.ShowViewInline<WindowOnlineLoginModel>(this, re => { re.Parameters = loginParams; }) == true)
               {
               // update stored credentials
               _onlineParams.UserName = loginParams.UserName;
               _onlineParams.Token = loginParams.Token;
               _tokenSet = loginParams.Token;
               UpdateIdentity();
               }
            }
         else
            {
            // logout
            ResetIdentity();
            }

         // clear and update list of buckets
         CloseRemoteClient();
         _viewBucketsPrivate.Clear();
         _viewBucketsShared.Clear();
         CheckSelectedBucket();
         if (IsLoggedIn)
            BucketFetchStart();
         }

      private bool ActionCanLogin(object objParam)
         {
         return !HaveTask;
         }

      //------------------------------------------------------------
      private void ActionRefresh(object objParams)
         {
         // The two bucket pages share one fetch that refreshes both lists; the share page
         // refetches only the current bucket's shares, and only if they are not cached.
         switch (_onlinePage)
            {
               case OnlinePage.BucketPrivatePage:
               case OnlinePage.BucketSharedPage:
                  BucketFetchStart();
                  break;
               case OnlinePage.SharePage:
                  ShareFetchStart(CurrentBucket);
                  break;
               }
         }

      private bool ActionCanRefresh(object objParam)
         {
         return !HaveTask && IsLoggedIn;
         }

      //------------------------------------------------------------
      private void ActionBucketAdd(object objParams)
         {
         // The helper adds an item to the private list based on the typed name, and the server
         // request uses the name of that returned item; when the add completes, items with an
         // empty ID are removed and the server's bucket is merged in.
         BucketItem addBucket = BucketCollectionHelper.AddNextName(_viewBucketsPrivate, _strBucketNameAdd);
         BucketAddStart(addBucket.Name);
         BucketNameAdd = string.Empty;
         }

      private bool CanBucketAdd(object objParams)
         {
         return CanEditBucket && !string.IsNullOrEmpty(_strBucketNameAdd);
         }

      private void ActionBucketEdit(object objParams)
         {
         // The command parameter is the bound list item; anything else resolves to null and the
         // action does nothing.
         ItemEditSync<Guid, BucketItem> item = ResolveContextBucketItem(objParams);
         if (item != null)
            item.IsEditing = true;
         }

      private bool CanBucketEdit(object objParams)
         {
         // only edit shared
         ItemEditSync<Guid, BucketItem> item = ResolveContextBucketItem(objParams);
         // Items from the share list or a null parameter fail this cast and disable the command.
         if (item == null)
            return false;

         // can only edit if owner
         if (item.Model.IsOwner == false)
            return false;

         // more opportunities
         return CanEditBucket;
         }

      //------------------------------------------------------------
      private void ActionBucketsDelete(object objParams)
         {
         // Relies on CanBucketsDelete having rejected a null item; the confirmation text differs
         // for owners because their delete removes the bucket's data as well.
         ItemEditSync<Guid, BucketItem> item = ResolveContextBucketItem(objParams);
         MsgActionConfirmSingle msgConfirm = new MsgActionConfirmSingle { Name = "Confirm Delete", Message = string.Empty };
         if (item.Model.IsOwner)
            msgConfirm.Message = "Are you sure you want to delete this Relay and all associated data?";
         else
            msgConfirm.Message = "Are you sure you want to delete this Relay?";
         ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);
         if (msgConfirm.Proceed)
            {
            // delete in local list
            if (item.Owner is SelectBucketsCollection viewBuckets)
               {
               // The item is removed from its own list before the request is sent;
               // BucketDeleteComplete refetches the list if the delete faults, which restores the
               // item.
               viewBuckets.Remove(item.Model.ID);
               CheckSelectedBucket();
               }
            BucketDeleteStart(item.Model.ID);
            }
         }

      private bool CanBucketsDelete(object objParams)
         {
         if (ResolveContextBucketItem(objParams) == null)
            return false;
         return CanEditBucket;
         }

      //------------------------------------------------------------
      private void ActionBucketSave(object obj)
         {
         // Passing true keeps _bucketEditing so the collection's end-edit can commit the clone.
         CloseEdit(true);
         }

      private bool CanBucketSave(object obj)
         {
         return CanSaveEdit();
         }

      //------------------------------------------------------------
      private void ActionBucketSaveCancel(object obj)
         {
         CloseEdit(false);
         }

      //------------------------------------------------------------
      private void ActionBucketLink(object obj)
         {
         LinkedBucket = CurrentBucket;
         }

      private bool CanBucketLink(object obj)
         {
         // Linking is offered only when a bucket is selected and it is not already the linked one;
         // IDs are compared, so a fresh instance of the same bucket counts as linked.
         if (!HaveTask && CurrentBucket != null)
            return CurrentBucket?.ID != LinkedBucket?.ID;
         return false;
         }

      //------------------------------------------------------------
      private void ActionBucketUnlink(object obj)
         {
         LinkedBucket = null;
         }

      private bool CanBucketUnlink(object obj)
         {
         return !HaveTask && LinkedBucket != null;
         }

      //------------------------------------------------------------
      private void ActionShareAdd(object objParams)
         {
         // New shares are added locally with update rights off; nothing reaches the server until
         // the shares are sent.
         BucketShare bucketShare = new BucketShare { Email = _strShareNameAdd, AllowUpdate = false };
         _viewShares.Add(bucketShare);
         ShareNameAdd = string.Empty;
         }

      private bool CanShareAdd(object objParams)
         {
         return !HaveTask
                && _emailValidator.IsValid(_strShareNameAdd)
                && _viewShares.IndexOf(share => string.Equals(share.ID, _strShareNameAdd, StringComparison.CurrentCultureIgnoreCase)) == -1;
         }

      //------------------------------------------------------------
      private void ActionSharesDelete(object objParams)
         {
         // Removal only changes the local list; the server sees it when the shares are next sent.
         ItemSelectSync<string, BucketShare> item = ResolveContextShareItem(objParams);
         MsgActionConfirmSingle msgConfirm = new MsgActionConfirmSingle { Name = "Confirm Delete", Message = "Are you sure you want to delete this Relay share?" };
         ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);
         if (msgConfirm.Proceed)
            {
            // remove entry in list
            _viewShares.Remove(item.Model.ID);
            }
         }

      private bool CanSharesDelete(object objParams)
         {
         if (ResolveContextShareItem(objParams) == null)
            return false;
         return !HaveTask;
         }

      //------------------------------------------------------------
      private void ActionShareSend(object obj)
         {
         if (CurrentBucket != null)
            {
            // compare to most recent share
            List<string> listUpdated = GetShareDiff(false);
            if (listUpdated.Count > 0)
               {
               MsgActionConfirmMultiple actionConfirm = new MsgActionConfirmMultiple();
               actionConfirm.Name = "Confirm Share Relay";
               actionConfirm.Message = "Are you sure you want to change the way '" + CurrentBucket.Name + "' is shared with the following people?";
               actionConfirm.Items = listUpdated.ToList();
               ZoneApplication.Current.Mediator.SendOne(this, actionConfirm);
               if (actionConfirm.Proceed)
                  ShareSaveStart(CurrentBucket.ID);
               }
            else
               {
               // nothing to send
               MsgShowMessage actionMessage = new MsgShowMessage();
               actionMessage.Name = "Confirm Share Relay";
               actionMessage.Message = "There are no changes to the way '" + CurrentBucket.Name + "' is shared to send.";
               ZoneApplication.Current.Mediator.SendOne(this, actionMessage);
               }
            }
         }

      private bool CanShareSend(object obj)
         {
         return !HaveTask && CurrentBucket != null;
         }

      //------------------------------------------------------------
      private void ActionShareReset(object obj)
         {
         if (CurrentBucket != null)
            {
            // compare to most recent share
            List<string> listUpdated = GetShareDiff(true);
            if (listUpdated.Count > 0)
               {
               MsgActionConfirmMultiple actionConfirm = new MsgActionConfirmMultiple();
               actionConfirm.Name = "Confirm Share Relay";
               actionConfirm.Message = "Are you sure you want to stop sharing bucket '" + CurrentBucket.Name + "' with the following people?";
               actionConfirm.Items = listUpdated.ToList();
               ZoneApplication.Current.Mediator.SendOne(this, actionConfirm);
               if (actionConfirm.Proceed)
                  {
                  // clear and save shares (empty is same as reset)
                  _viewShares.Clear();
                  ShareSaveStart(CurrentBucket.ID);
                  }
               }
            else
               {
               // nothing to reset
               MsgShowMessage actionMessage = new MsgShowMessage();
               actionMessage.Name = "Confirm Share Relay";
               actionMessage.Message = "There are no shares to reset.";
               ZoneApplication.Current.Mediator.SendOne(this, actionMessage);
               }
            }
         }

      private bool CanShareReset(object obj)
         {
         return !HaveTask && CurrentBucket != null;
         }

      #endregion
      #region Selection Events

      //------------------------------------------------------------
      private void _viewBucketPrivate_BeginEdit(BoundItemCollectionSync<Guid, BucketItem, ItemEditSync<Guid, BucketItem>> sender,
         BoundSelectEditSyncEventArgs<Guid, BucketItem> args)
         {
         // Edits work on a clone so the list item is untouched until EndEdit accepts them; a
         // non-null BucketEditing also disables login, bucket edits and share edits.
         BucketEditing = (BucketItem)args.Item.Model.Clone();
         RaisePropertyChanged(nameof(CanEditBucket));
         RaisePropertyChanged(nameof(CanEditShares));
         }

      //------------------------------------------------------------
      private void _viewBucketsPrivate_EndEdit(BoundItemCollectionSync<Guid, BucketItem, ItemEditSync<Guid, BucketItem>> sender,
         BoundSelectEditSyncEventArgs<Guid, BucketItem> args)
         {
         // accept name
         if (_bucketEditing != null)
            {
            // find existing
            BucketItem bucketFind = _viewBucketsPrivate.Find(_bucketEditing.ID);
            if (bucketFind != null)
               {
               // cancel edit
               if (args.Cancelled)
                  {
                  // A cancelled edit of a bucket that was never saved removes it from the list; a
                  // cancelled edit of an existing bucket leaves it unchanged because the clone is
                  // discarded.
                  if (bucketFind.IsNew())
                     _viewBucketsPrivate.Remove(bucketFind);
                  }
               else
                  {
                  // update edited
                  bucketFind.UpdateFrom(_bucketEditing);

                  // commit change 
                  if (bucketFind.IsNew())
                     BucketAddStart(bucketFind.Name);
                  else
                     BucketRenameStart(bucketFind.ID, bucketFind.Name);
                  }
               }

            // When CloseEdit(false) started the cancel, _bucketEditing is already null on arrival
            // here, so only the notifications below run.
            _bucketEditing = null;
            }

         RaisePropertyChanged(nameof(CanEditBucket));
         RaisePropertyChanged(nameof(CanEditShares));
         }

      //------------------------------------------------------------
      private void _viewBucketsPrivate_SelectionChanged(BoundItemCollectionSync<Guid, BucketItem, ItemEditSync<Guid, BucketItem>> sender,
         BoundSelectChangeSyncEventArgs<Guid, BucketItem> args)
         {
         // Both selection handlers defer to UpdateCurrentBucket, which ignores the list that is
         // not on the visible page.
         UpdateCurrentBucket();
         }

      //------------------------------------------------------------
      private void _viewBucketsShared_SelectionChanged(BoundItemCollectionSync<Guid, BucketItem, ItemEditSync<Guid, BucketItem>> sender,
         BoundSelectChangeSyncEventArgs<Guid, BucketItem> args)
         {
         UpdateCurrentBucket();
         }

      //------------------------------------------------------------
      private void _viewShares_SelectionChanged(BoundItemCollectionSync<string, BucketShare, ItemSelectSync<string, BucketShare>> sender,
         BoundSelectChangeSyncEventArgs<string, BucketShare> args)
         {
         // last selection wins
         ItemSelectSync<string, BucketShare> item = args.Item;
         }

      #endregion
      #region Edit Methods

      //------------------------------------------------------------
      public void CloseEdit(bool bSave)
         {
         // cancelling
         if (bSave == false)
            _bucketEditing = null;

         // tell collection to close edit
         if (_viewBucketsPrivate != null)
            _viewBucketsPrivate.CloseEdit(!bSave);
         }

      //------------------------------------------------------------
      public bool CanSaveEdit()
         {
         // No edit in progress means nothing to save.
         if (_bucketEditing == null)
            return false;
         // A name is accepted when no private bucket has it (ignoring case) or the only match is
         // the bucket being edited; renaming to Docs while another bucket is named docs disables
         // save.
         BucketItem bucketFind = _viewBucketsPrivate.Find(t =>
            string.Compare(t.Name, _bucketEditing.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
         return bucketFind == null || bucketFind.ID == _bucketEditing.ID;
         }

      //------------------------------------------------------------
      private ItemEditSync<Guid, BucketItem> ResolveContextBucketItem(object objParams)
         {
         return objParams as ItemEditSync<Guid, BucketItem>;
         }

      private ItemSelectSync<string, BucketShare> ResolveContextShareItem(object objParams)
         {
         return objParams as ItemSelectSync<string, BucketShare>;
         }

      #endregion
      #region Task Methods

      //------------------------------------------------------------
      private void RefreshStart()
         {
         // Only a stored refresh token can be renewed; without one nothing starts and the user
         // remains logged out until they log in.
         if (string.IsNullOrEmpty(_tokenSet?.Refresh) == false)
            {
            OpenRemoteClientOpen();
            TaskNotify("Refreshing credentials...");
            // The open client needs no identity, which is why it, and not the secure client,
            // performs the refresh.
            TaskOpen(_remoteClientOpen.User.Refresh(_tokenSet.Refresh)).ContinueWith(RefreshComplete, _taskScheduler);
            }
         }

      private void RefreshComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            // clear all tokens
            _tokenSet = null;

            // inform of error
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            {
            // clear all tokens
            _tokenSet = null;

            // aborted
            LoginMessage = "Login canceled";
            }

         // handle success
         if (task.Status == TaskStatus.RanToCompletion)
            {
            // configure all tokens
            _tokenSet = ((Task<TokenSet>)task).Result;

            LoginMessage = string.Empty;
            }

         // task is complete
         TaskClose(task);
         // The task is released before the identity is decoded, so HaveTask is false again when a
         // follow-up bucket fetch is registered.
         UpdateIdentity();

         // get si we can do anything
         if (IsLoggedIn)
            BucketFetchStart();
         }

      //------------------------------------------------------------
      private void BucketFetchStart()
         {
         // Fetches need a token with an identity; without one the call is silently skipped.
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Fetching buckets...");
            TaskOpen(_remoteClientSecure.Buckets.BucketsList()).ContinueWith(BucketFetchComplete, _taskScheduler);
            }
         }

      private void BucketFetchComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            // clear all tokens
            _tokenSet = null;

            // inform of error
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            {
            // clear all tokens
            _tokenSet = null;

            // aborted
            LoginMessage = "Fetch Relays canceled";
            }

         // handle success
         if (task.Status == TaskStatus.RanToCompletion)
            {
            // accept results
            List<Linker.Online.Model.Shared.Query.Bucket> listBuckets = ((Task<List<Linker.Online.Model.Shared.Query.Bucket>>)task).Result;

            // update buckets in list
            UpdateBucketList(listBuckets);
            UpdateSyncStatus();
            LoginMessage = string.Empty;
            }

         // task is complete
         TaskClose(task);
         }

      //------------------------------------------------------------
      private void BucketAddStart(string name)
         {
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Adding Relay...");
            // Add and rename share one completion handler, which merges the bucket the server
            // returns.
            TaskOpen(_remoteClientSecure.Buckets.BucketAdd(new BucketUpdate { Name = name })).ContinueWith(BucketChangeComplete, _taskScheduler);
            }
         }

      private void BucketRenameStart(Guid bucketId, string name)
         {
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Renaming bucket...");
            TaskOpen(_remoteClientSecure.Buckets.BucketUpdate(bucketId, new BucketUpdate { Name = name })).ContinueWith(BucketChangeComplete, _taskScheduler);
            }
         }

      private void BucketChangeComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            {
            LoginMessage = "Update canceled";
            }

         // handle success
         if (task.Status == TaskStatus.RanToCompletion)
            {
            // Valid because the add and rename requests both produce a single bucket from the
            // server.
            var bucket = ((Task<Linker.Online.Model.Shared.Query.Bucket>)task).Result;
            UpdateBucketList(bucket);
            LoginMessage = string.Empty;
            }

         // task is complete
         TaskClose(task);
         }

      //------------------------------------------------------------
      private void BucketDeleteStart(Guid bucketId)
         {
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Deleting Relay...");
            TaskOpen(_remoteClientSecure.Buckets.BucketDelete(bucketId)).ContinueWith(BucketDeleteComplete, _taskScheduler);
            }
         }

      private void BucketDeleteComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            LoginMessage = "Delete canceled";
         // Clears the progress text on success; on cancellation this also replaces the message set
         // just above.
         if (task.IsFaulted == false)
            LoginMessage = string.Empty;

         // task is complete
         TaskClose(task);

         // refresh if error
         if (task.IsFaulted)
            BucketFetchStart();
         }

      //------------------------------------------------------------
      private void BucketCheckStart(Guid bucketId)
         {
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Checking Relay...");
            // Runs on a thread pool thread so the local summary read does not block the UI; a
            // clone of the sync object is held for the duration of the comparison.
            TaskOpen(Task.Run(
                   async () =>
                      {
                      // get sync as well
                      using (_webLynxSync.Clone())
                         {
                         // get summaries
                         Task<BucketSummary> taskRemote = _remoteClientSecure.SynchronisationPassive.BucketFetchSummary(bucketId);
                         Task<SummarySync> taskLocal = Task.Run(() => _webLynxSync.SummaryStorage.GetVersionSummary());
                         // The remote summary and the local version summary are fetched
                         // concurrently and both must finish before comparing.
                         await Task.WhenAll(taskRemote, taskLocal);
                         BucketSummary summaryCloud = taskRemote.Result;
                         SummarySync summaryLocal = taskLocal.Result;

                         // return difference
                         return OnlineBucketComparePassive.CompareBucket(summaryCloud, summaryLocal);
                         }
                      }))
               .ContinueWith(BucketCompareComplete, _taskScheduler);
            }
         }

      private void BucketCompareComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            LoginMessage = "Compare canceled";

         // task is complete
         TaskClose(task);

         // use result if complete
         if (task.Status == TaskStatus.RanToCompletion)
            {
            // For example a result of 87.5 displays Similarity: 87.5%; a null result leaves the
            // message empty.
            decimal? fSimilarity = ((Task<decimal?>)task).Result;
            if (fSimilarity.HasValue)
               SimilarityMessage = $"Similarity: {fSimilarity}%";
            LoginMessage = string.Empty;
            }
         }

      //------------------------------------------------------------
      private void ShareReset()
         {
         // reset shares
         _viewShares.Clear();
         // Null marks the server list as not loaded, so the next ShareFetchStart fetches again.
         _bucketShares = null;
         }

      private void ShareFetchStart(BucketItem bucketItem)
         {
         // still loaded
         if (_bucketShares != null)
            return;

         // fetch shares (can only read with super auth)
         if (_tokenSet != null && bucketItem != null && bucketItem.IsOwner)
            {
            OpenRemoteClientSecure();
            TaskOpen(_remoteClientSecure.Buckets.BucketListShares(bucketItem.ID)).ContinueWith(ShareFetchComplete, _taskScheduler);
            }
         }

      private void ShareFetchComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            // clear all tokens
            _tokenSet = null;

            // inform of error
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            {
            // clear all tokens
            _tokenSet = null;

            // aborted
            LoginMessage = "Fetch Relay shares canceled";
            }

         // handle success
         if (task.Status == TaskStatus.RanToCompletion)
            {
            // accept results
            List<LynxUserShare> listShares = ((Task<List<LynxUserShare>>)task).Result;

            // update shares in list
            UpdateShareList(listShares);
            }

         // task is complete
         TaskClose(task);
         }

      //------------------------------------------------------------
      private void ShareSaveStart(Guid bucketId)
         {
         if (TokenSetHelper.HasIdentity(_tokenSet))
            {
            OpenRemoteClientSecure();
            TaskNotify("Saving Shares...");
            // GetShareList sends the full local share list, so entries missing from it are removed
            // on the server.
            TaskOpen(_remoteClientSecure.Buckets.BucketShare(bucketId, GetShareList())).ContinueWith(ShareSaveComplete, _taskScheduler);
            }
         }

      private void ShareSaveComplete(Task task)
         {
         // handle exceptions
         if (task.Exception != null)
            {
            // clear all tokens
            _tokenSet = null;

            // inform of error
            ReportError(task.Exception);
            }

         // handle cancellations
         if (task.IsCanceled)
            {
            // clear all tokens
            _tokenSet = null;

            // aborted
            LoginMessage = "Save Relay shares canceled";
            }

         // handle success
         if (task.IsFaulted == false)
            {
            LoginMessage = "Relay shared - emails sent";
            }

         // task is complete
         TaskClose(task);

         // reset local value
         if (CurrentBucket != null)
            {
            // The cached server list is dropped and refetched so that later diffs compare against
            // what the server now holds.
            _bucketShares = null;
            ShareFetchStart(CurrentBucket);
            }
         }

      //------------------------------------------------------------
      private void OpenRemoteClientOpen()
         {
         if (_remoteClientOpen == null)
            _remoteClientOpen = new WebLynxOpenClient(_onlineParams.AuthenticationEndPoint);
         }

      private void OpenRemoteClientSecure()
         {
         // Without an identity no secure client is created and the field stays null; the start
         // methods check the identity before using it.
         if (_remoteClientSecure == null && TokenSetHelper.HasIdentity(_tokenSet))
            _remoteClientSecure = new WebLynxSecureClient(_onlineParams.AuthenticationEndPoint, _tokenSet.Identity);
         }

      /// <summary>
      /// Both fields are nulled after disposal so the next Open* call builds a fresh client with
      /// the current token.
      /// </summary>
      private void CloseRemoteClient()
         {
         if (_remoteClientOpen != null)
            {
            _remoteClientOpen.Dispose();
            _remoteClientOpen = null;
            }

         if (_remoteClientSecure != null)
            {
            _remoteClientSecure.Dispose();
            _remoteClientSecure = null;
            }
         }

      #endregion
      #region TaskSupport

      //------------------------------------------------------------
      private void TaskNotify(string message)
         {
         LoginMessage = message;
         }

      //------------------------------------------------------------
      private void TaskCloseAll()
         {
         // empty arrays
         _tasksCurrent.Clear();
         }

      //------------------------------------------------------------
      private Task TaskOpen(Task taskOpen)
         {
         // Raises everything that depends on HaveTask; InvalidateRequerySuggested makes WPF
         // re-query each command's CanExecute.
         _tasksCurrent.Add(taskOpen);
         RaisePropertyChanged(nameof(DoneButtonName));
         RaisePropertyChanged(nameof(HaveTask));
         RaisePropertyChanged(nameof(CanLogin));
         RaisePropertyChanged(nameof(CanEditBucket));
         CommandManager.InvalidateRequerySuggested();
         return taskOpen;
         }

      private void TaskClose(Task taskClose)
         {
         // Mirrors TaskOpen; each *Complete handler calls this once for its task so HaveTask drops
         // back to false.
         _tasksCurrent.Remove(taskClose);
         RaisePropertyChanged(nameof(DoneButtonName));
         RaisePropertyChanged(nameof(HaveTask));
         RaisePropertyChanged(nameof(CanLogin));
         RaisePropertyChanged(nameof(CanEditBucket));
         CommandManager.InvalidateRequerySuggested();
         }

      #endregion
      #region Bucket Methods

      //------------------------------------------------------------
      private void UpdateBucketList(Linker.Online.Model.Shared.Query.Bucket bucket)
         {
         // remove any local added buckets
         _viewBucketsPrivate.RemoveAll(item => item.ID == Guid.Empty);
         _viewBucketsPrivate.Update(new [] { bucket }, ItemMapper.NewBucket, ItemMapper.UpdateBucket);
         }

      private void UpdateBucketList(List<Linker.Online.Model.Shared.Query.Bucket> listBuckets)
         {
         // A bucket whose roles contain exactly OWNER (case-sensitive) goes to the private list
         // and any other goes to the shared list; each list is updated from its subset and then
         // loses any entry whose ID is not in that subset.
         _viewBucketsPrivate.Update(listBuckets.Where(bucket => bucket.Roles.Any(role => string.Equals(role, "OWNER"))), ItemMapper.NewBucket, ItemMapper.UpdateBucket);
         _viewBucketsPrivate.RemoveNot(new HashSet<Guid>(listBuckets.Where(bucket => bucket.Roles.Any(role => string.Equals(role, "OWNER")))
            .Select(bucket => bucket.ID)));

         // shared buckets are those not owned
         _viewBucketsShared.Update(listBuckets.Where(bucket => bucket.Roles.Any(role => string.Equals(role, "OWNER")) == false),
            ItemMapper.NewBucket, ItemMapper.UpdateBucket);
         _viewBucketsShared.RemoveNot(new HashSet<Guid>(listBuckets.Where(bucket => bucket.Roles.Any(role => string.Equals(role, "OWNER")) == false)
            .Select(bucket => bucket.ID)));

         // Lists may have dropped the current or linked bucket, so both are rechecked after every
         // full refresh.
         CheckSelectedBucket();
         }

      //------------------------------------------------------------
      private void UpdateCurrentBucket()
         {
         // Only the two bucket pages drive CurrentBucket; on the share page it stays the bucket
         // selected before switching.
         switch (_onlinePage)
            {
               case OnlinePage.BucketPrivatePage:
                  CurrentBucket = _viewBucketsPrivate.FirstSelectedEntry()?.Model;
                  break;
               case OnlinePage.BucketSharedPage:
                  CurrentBucket = _viewBucketsShared.FirstSelectedEntry()?.Model;
                  break;
               }
         }

      //------------------------------------------------------------
      private void CheckSelectedBucket()
         {
         // selected bucket still exists
         if (_bucketCurrent != null)
            {
            // A current or linked bucket found in neither list is cleared; clearing the link also
            // clears _bucketID, so it cannot be reselected below.
            if (_viewBucketsPrivate.FindEntry(_bucketCurrent) == null && _viewBucketsShared.FindEntry(_bucketCurrent) == null)
               CurrentBucket = null;
            }

         // linked bucket still exists
         if (_bucketLinked != null)
            {
            if (_viewBucketsPrivate.FindEntry(_bucketLinked) == null && _viewBucketsShared.FindEntry(_bucketLinked) == null)
               LinkedBucket = null;
            }

         // current linked bucket still exists - maintains selection after refresh
         BucketItem sharedBucket = _viewBucketsShared.Find(item => item.ID == _bucketID);
         if (sharedBucket != null)
            _viewBucketsShared.SetSelectedItem(sharedBucket);

         BucketItem privateBucket = _viewBucketsPrivate.Find(item => item.ID == _bucketID);
         if (privateBucket != null)
            _viewBucketsPrivate.SetSelectedItem(privateBucket);

         // update to best current match
         if (privateBucket != null)
            {
            CurrentBucket = privateBucket;
            LinkedBucket = privateBucket; // only private can be linked
            }
         }

      #endregion
      #region Share Methods

      //------------------------------------------------------------
      private void UpdateShareList(List<LynxUserShare> listShares)
         {
         // The fetched list becomes the baseline that GetShareDiff compares against.
         _bucketShares = listShares;

         // remove deleted
         HashSet<string> hashShares = new HashSet<string>(_bucketShares.Select(share => share.Email));
         // Local entries whose keys are not among the fetched emails are removed, including shares
         // added locally but not yet sent.
         _viewShares.RemoveNot(hashShares);

         // list shares available
         _viewShares.Update(_bucketShares, bucket => new BucketShare
            {
            Email = bucket.Email,
            AllowUpdate = bucket.AllowUpdate
            },
            (bucket, item) =>
               {
               // Existing entries take the server's email and update right, discarding unsent
               // local changes to them.
               item.Email = bucket.Email;
               item.AllowUpdate = bucket.AllowUpdate;
               });
         }

      //------------------------------------------------------------
      private List<LynxUserShare> GetShareList()
         {
         // Built from the local entries in list order; this is the full set ShareSaveStart sends.
         return _viewShares.Select(item =>
            new LynxUserShare
               {
               Email = item.Model.Email,
               AllowUpdate = item.Model.AllowUpdate
               })
            .ToList();
         }

      //------------------------------------------------------------
      private List<string> GetShareDiff(bool reset)
         {
         // reset is easy
         if (reset)
            {
            // Reset removes every server share, so the affected emails are all of those fetched;
            // unloaded shares give an empty list.
            if (_bucketShares != null)
               return _bucketShares.Select(item => item.Email).ToList();
            return new List<string>();
            }

         // determine what is changed from remote
         if (_bucketShares != null)
            {
            // build list of changes
            List<string> list = new List<string>();

            // check remote against local
            foreach (LynxUserShare share in _bucketShares)
               {
               // Emails are matched ignoring case; a server share missing locally or with a
               // different update right is a change.
               BucketShare localShare = _viewShares.Find(item => string.Equals(item.Email, share.Email, StringComparison.CurrentCultureIgnoreCase));
               if (localShare == null)
                  list.Add(share.Email);
               else
                  {
                  if (share.AllowUpdate != localShare.AllowUpdate)
                     list.Add(share.Email);
                  }
               }

            // check local against remote
            foreach (BucketShare share in _viewShares.Select(item => item.Model))
               {
               // Local shares absent on the server are additions; for example server {a (no
               // update), b} and local {a (update), c} give a, b, c.
               if (_bucketShares.Find(item => string.Equals(item.Email, share.Email, StringComparison.CurrentCultureIgnoreCase)) == null)
                  list.Add(share.Email);
               }

            list.Sort(StringComparer.CurrentCultureIgnoreCase);
            return list;
            }

         // not valid
         return _viewShares.Select(item => item.Model.Email).ToList();
         }

      #endregion
      #region General Support Methods

      //------------------------------------------------------------
      private void UpdateSyncStatus()
         {
         StringBuilder bldReason = new StringBuilder();
         // GOOD needs both a decoded identity and a linked bucket.
         if (CanSync)
            {
            SyncStatus = "GOOD";
            bldReason.Append(" - ready to sync with '");
            bldReason.Append(_bucketLinked.Name);
            bldReason.Append("'");
            }
         else
            {
            // Only the first missing condition is reported because each check requires an empty
            // reason; for example logged in with no private buckets and no link gives " - add a
            // Relay".
            SyncStatus = "ATTENTION";

            // status
            if (_identityContext == null)
               {
               // need login
               if (bldReason.Length == 0)
                  bldReason.Append(" - login needed");
               }
            if (_viewBucketsPrivate.Count == 0)
               {
               // need a bucket
               if (bldReason.Length == 0)
                  bldReason.Append(" - add a Relay");
               }
            if (_bucketLinked == null)
               {
               // need link
               if (bldReason.Length == 0)
                  bldReason.Append(" - Relay not linked");
               }
            }

         SyncStatusReason = bldReason.ToString();
         }

      //------------------------------------------------------------
      private void ReportError(Exception error)
         {
         // extract precis of reasons
         Exception baseException = error.GetBaseException();
         if (baseException is RemoteAPIException remoteError)
            {             
            StringBuilder bld = new StringBuilder();
            foreach (ErrorEntry entry in remoteError.ErrorEntries)
               {
               string strDisplay;
               // Codes are compared in upper case, so casing from the server does not matter;
               // unknown codes show the server's detail text.
               switch (entry.Code.ToUpper())
                  {
                  case "USERNOTFOUND":
                  case "ACCESSDENIED":
                  case "IDENTITYINVALID":
                  case "IDENTITYEXPIRED":
                     strDisplay = "User name or password not valid";
                     break;
                  case "TOKENINVALID":
                  case "TOKENEXPIRED":
                     strDisplay = "Unable to login with the stored credentials";
                     break;
                  case "BUCKETACCESSDENIED":
                  case "BUCKETREADDENIED":
                  case "BUCKETUPDATEDENIED":
                     strDisplay = "Bucket access denied";
                     break;
                  default:
                     strDisplay = entry.Detail;
                     break;
                  }

               // serialise
               if (string.IsNullOrEmpty(strDisplay) == false)
                  {
                  // Non-empty messages are joined one per line; two entries with codes
                  // TOKENEXPIRED and ACCESSDENIED give two lines.
                  if (bld.Length > 0)
                     bld.AppendLine();
                  bld.Append(strDisplay);
                  }
               }

            LoginMessage = bld.ToString();
            }
         else
            LoginMessage = baseException.Message;
         }

      //------------------------------------------------------------
      private bool UpdateIdentity()
         {
         // Starts from logged out; a token that fails to decode leaves it that way because the
         // exception is swallowed.
         _identityContext = null;
         try
            {
            if (TokenSetHelper.HasIdentity(_tokenSet))
               _identityContext = _tokenSet.Identity.DeTokenize();
            }
         catch
            {
            // ignored
            }

         RaisePropertyChanged(nameof(CurrentLoginName));
         RaisePropertyChanged(nameof(LoginButtonName));
         RaisePropertyChanged(nameof(IsLoggedIn));
         RaisePropertyChanged(nameof(CanSync));
         RaisePropertyChanged(nameof(CanLogin));
         RaisePropertyChanged(nameof(CanEditBucket));
         UpdateSyncStatus();
         // The return value tells the caller whether a bucket fetch can proceed or a refresh
         // should be tried.
         return _identityContext != null;
         }

      private void ResetIdentity()
         {
         // Only the in-memory token and identity are dropped; the caller disposes the clients that
         // still hold the old identity.
         _identityContext = null;
         _tokenSet = null;
         RaisePropertyChanged(nameof(CurrentLoginName));
         RaisePropertyChanged(nameof(LoginButtonName));
         RaisePropertyChanged(nameof(IsLoggedIn));
         RaisePropertyChanged(nameof(CanSync));
         RaisePropertyChanged(nameof(CanLogin));
         RaisePropertyChanged(nameof(CanEditBucket));
         UpdateSyncStatus();
         }

      //------------------------------------------------------------
      private void UpdateReturnParams()
         {
         // Copies the current token, which a refresh may have replaced, and the linked bucket ID,
         // null if unlinked.
         _onlineParams.Token = _tokenSet;
         _onlineParams.BucketID = _bucketID;
         }

      #endregion
      //------------------------------------------------------------
      public enum OnlinePage
         {
         /// <summary>
         /// The numeric values are the page indexes exposed through PageIndex.
         /// </summary>
         BucketPrivatePage = 0,
         BucketSharedPage = 1,
         SharePage = 2
         }
      }
   }

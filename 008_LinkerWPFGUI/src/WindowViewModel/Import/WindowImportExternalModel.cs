/*
 * Drives a four-page wizard that picks an import source, optionally a folder and tags, and then
 * shows a preview of links before the checked links go back to the caller in the parameters
 * object. Source choices and paths are read from ViewSettings when the model is built and written
 * back when CompleteOperation runs. Entering the preview page starts a background extract, or a
 * web page fetch that then feeds an extract. Each completion is posted to the WPF dispatcher and
 * is accepted only if its tracker is still the current TaskTrack. Changing the source or any
 * source path, or leaving the preview page, cancels the running tracker and drops the fetched
 * links, so the next preview fetches again. While a tracker is set, a 100 ms timer copies its
 * progress into bindable properties.
 */
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Chrome.Contract.Constants;
using Linker.Storage.Chrome.Persistence;
using Linker.Storage.FireFox.Persistence;
using Linker.WPFGUI.ComponentViewModel;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Import.Component;
using Linker.WPFGUI.WindowViewModel.Import.Mapper;
using Linker.WPFGUI.WindowViewModel.Import.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.ApplicationCore.WPF.Windows;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Windows.COMWrapper.Outlook;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Application = WelmeLio.Windows.COMWrapper.Outlook.Application;
using OUT_Inst = WelmeLio.Windows.COMWrapper.Outlook.Instance;
namespace Linker.WPFGUI.WindowViewModel.Import {
   /// <summary>
   /// Pages follow the ImportPage order. The folder and tag pages are reached only when the
   /// parameters carry a document, as Target_CanRefine decides; otherwise Next goes from the source
   /// page straight to the preview.
   /// </summary>
   public class WindowImportExternalModel : LinkerWindowViewModel {
      private ImportParamsExternal _importParams;
      private ImportPage _importPage = ImportPage.SelectSource;
      private bool _bIncludeFolders = true;
      private string _strImportDescription;
      private string _strImportMessage;
      private string _strDocumentFilePath;
      private ImportSource _importSource;
      private PathType _pathType;
      private string _strWebPage;
      private string _strFilePath;
      private string _strDirectoryPath;
      private string _strOutlookPath;
      /// <summary>
      /// Raw links from the last accepted extract. Null means nothing has been fetched, and that is
      /// what makes Source_CheckFetch start a new fetch. The list is kept so that IncludeFolders
      /// can rebuild the preview tree without fetching again.
      /// </summary>
      private LinkExCollection _listLinks;
      private readonly FolderSelectSingleModel _folderSelectSingle;
      private readonly TagSelectModel _tagSelect;
      private ListLinksAnchorModel _linksAnchorModel;
      /// <summary>
      /// Polls _trackerLinks. It is switched on by the TaskTrack setter only while a tracker is
      /// held, and a tick that finds no tracker switches it off.
      /// </summary>
      private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
      private RelayCommand _cmdOpenLink;
      private RelayCommand _relayCmdBrowseDocument;
      private RelayCommand _relayCmdBrowseFile;
      private RelayCommand _relayCmdBrowseDirectory;
      private RelayCommand _relayCmdBrowseOutlook;
      private RelayCommand _relayCmdPrevious;
      private RelayCommand _relayCmdNext;
      private RelayCommand _relayCmdExpandFolders;
      private RelayCommand _relayCmdPreviewCheck;
      private RelayCommand _relayCmdPreviewExpand;
      /// <summary>
      /// Outlook instance created lazily by Outlook_Ensure and shared by browse, validation and
      /// message code. It is disposed by Outlook_Close whenever Parameters changes.
      /// </summary>
      private Application _appOutlook;
      private string _progressMessage = string.Empty;
      /// <summary>
      /// Tracker of the one background operation this model listens to. A completion callback whose
      /// tracker differs from this one is ignored, and a non-null value makes Background_IsActive
      /// true.
      /// </summary>
      private ITracker _trackerLinks;
      private int _progressLinkCount;
      /// <summary>
      /// SettingsLoad must run before UpdatePathType because the path type is derived from the
      /// loaded source and paths. Both write fields directly, so no setter side effects such as
      /// cancelling or message rebuilding run during construction.
      /// </summary>
      public WindowImportExternalModel() {
         SettingsLoad();
         UpdatePathType();
         _folderSelectSingle = new FolderSelectSingleModel();
         _tagSelect = new TagSelectModel();
         _timerUpdate.Tick += _timerUpdate_Tick;
         _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
         // The timer stays off until a tracker is assigned through TaskTrack.
         _timerUpdate.IsEnabled = false;
      }
      /// <summary>
      /// Clearing Parameters closes Outlook and detaches the folder, tag and link models from the
      /// old parameters before the base disposal runs.
      /// </summary>
      protected override void DisposeObject() {
         _timerUpdate.Tick -= _timerUpdate_Tick;
         Parameters = null;
         base.DisposeObject();
      }
      /// <summary>
      /// The link list model is built for the current AreaZone, so it is dropped before the zone
      /// changes. Setting the property to null also removes the check-changed subscription.
      /// </summary>
      protected override void OnZoneChanging() {
         if (Zone != null) {
            LinksAnchorModel = null;
         }
         base.OnZoneChanging();
      }
      /// <summary>
      /// Rebuilds the link list model for the new AreaZone. The property setter attaches the
      /// check-changed handler to it.
      /// </summary>
      protected override void OnZoneChanged() {
         if (Zone != null) {
            LinksAnchorModel = new ListLinksAnchorModel(AreaZone);
         }
         base.OnZoneChanged();
      }
      /// <summary>
      /// A new value closes any Outlook instance and detaches the old parameters from the child
      /// models. When the new parameters carry a document, folder and tag selection are pointed at
      /// that document and the folder tree is opened at Location.FolderPath. The destination flag
      /// and both messages are refreshed even when the new value is null.
      /// </summary>
      public ImportParamsExternal Parameters {
         get { return _importParams; }
         set {
            if (!Equals(_importParams, value)) {
               Outlook_Close();
               if (_importParams != null) {
                  _folderSelectSingle.Parameters = null;
                  _tagSelect.Parameters = null;
                  _linksAnchorModel.Links = null;
               }
               _importParams = value;
               if (_importParams != null) {
                  if (_importParams.HaveDocument) {
                     _folderSelectSingle.Parameters = new FolderSelectSingleParams(_importParams.Document, true);
                     _tagSelect.Parameters = new TagSelectParams(_importParams.Document, true);
                     _folderSelectSingle.OpenPath(_importParams.Location.FolderPath);
                  }
                  // Runs after the child models are set up. Switching ImportMode here clears the
                  // preview links and rebuilds the source message, and that message depends on
                  // HaveDocument for the new parameters.
                  Source_Initialise(_importParams.InitialMode, _importParams.InitialPath);
               }
               RaisePropertyChanged(nameof(ShowDestination));
               UpdateMessage();
               Source_UpdateMessage();
            }
         }
      }
      public FolderSelectSingleModel FolderSelectSingle {
         get {
            return _folderSelectSingle;
         }
      }
      public bool FolderSelectEnabled {
         get {
            return true;
         }
      }
      public TagSelectModel TagSelect {
         get {
            return _tagSelect;
         }
      }
      /// <summary>
      /// Swapping the model moves the LinkCheckChangedChanged subscription, so only the current
      /// model can trigger a command requery and the handler does not stay attached to the old
      /// model.
      /// </summary>
      public ListLinksAnchorModel LinksAnchorModel {
         get {
            return _linksAnchorModel;
         }
         set {
            if (!Equals(_linksAnchorModel, value)) {
               if (_linksAnchorModel != null) {
                  _linksAnchorModel.LinkCheckChangedChanged -= _linksAnchorModel_LinkCheckChangedChanged;
               }
               _linksAnchorModel = value;
               if (_linksAnchorModel != null) {
                  _linksAnchorModel.LinkCheckChangedChanged += _linksAnchorModel_LinkCheckChangedChanged;
               }
               RaisePropertyChanged(nameof(LinksAnchorModel));
            }
         }
      }
      /// <summary>
      /// Numeric position of the current page, 0 to 3 in ImportPage declaration order, for bindings
      /// that select by index.
      /// </summary>
      public int PageIndex {
         get {
            return (int)_importPage;
         }
      }
      public ImportPage CurrentPage {
         get {
            return _importPage;
         }
         // Entering PreviewLinks starts a fetch unless links are already held. Entering any other
         // page cancels the tracker and discards the held links, so each return to the preview
         // fetches again.
         set {
            if (SetAndNotify(ref _importPage, value, nameof(CurrentPage))) {
               RaisePropertyChanged(nameof(ImportTitle));
               RaisePropertyChanged(nameof(PageIndex));
               UpdateMessage();
               switch (_importPage) {
                  case ImportPage.PreviewLinks:
                     Source_CheckFetch();
                     break;
                  default:
                     Background_Cancel(true);
                     break;
               }
            }
         }
      }
      /// <summary>
      /// The current page's enum name passed through AddSpace. The CurrentPage setter raises the
      /// change notification for it.
      /// </summary>
      public string ImportTitle {
         get {
            StringBuilder sb = new StringBuilder();
            sb.Append(_importPage.ToString().AddSpace());
            return sb.ToString();
         }
      }
      public string ImportDescription {
         get {
            return _strImportDescription;
         }
         set {
            SetAndNotify(ref _strImportDescription, value, nameof(ImportDescription));
         }
      }
      /// <summary>
      /// The destination document path is asked for only when the caller supplied no document. The
      /// Parameters setter raises this flag after every change.
      /// </summary>
      public bool ShowDestination {
         get {
            return HaveDocument == false;
         }
      }
      public bool HaveDocument {
         get {
            // Null parameters count as having no document.
            return _importParams?.HaveDocument == true;
         }
      }
      public string ImportMessage {
         get {
            return _strImportMessage;
         }
         set {
            // ShowImportMessage is derived from this text, so it is notified only when the text
            // actually changes.
            if (SetAndNotify(ref _strImportMessage, value, nameof(ImportMessage))) {
               RaisePropertyChanged(nameof(ShowImportMessage));
            }
         }
      }
      public bool ShowImportMessage {
         get {
            return string.IsNullOrEmpty(_strImportMessage) == false;
         }
      }
      public string DocumentFilePath {
         get {
            return _strDocumentFilePath;
         }
         set {
            // The document path decides whether the target is valid when no document was supplied,
            // so the source message is rebuilt.
            if (SetAndNotify(ref _strDocumentFilePath, value, nameof(DocumentFilePath))) {
               Source_UpdateMessage();
            }
         }
      }
      public ImportSource ImportMode {
         get {
            return _importSource;
         }
         set {
            // Switching the source clears the preview tree, derives the path type for the new
            // source and rebuilds the message. It also refreshes the enabled flags of the path
            // editors, then cancels any fetch and drops its links.
            if (SetAndNotify(ref _importSource, value, nameof(ImportMode))) {
               _linksAnchorModel.Links = null;
               UpdatePathType();
               Source_UpdateMessage();
               RaisePropertyChanged(nameof(WebPageEnabled));
               RaisePropertyChanged(nameof(FilePathEnabled));
               RaisePropertyChanged(nameof(DirectoryPathEnabled));
               Background_Cancel(true);
            }
         }
      }
      public string WebPage {
         get {
            return _strWebPage;
         }
         set {
            // Editing the address reclassifies the path and invalidates any fetched links. The
            // setter runs only on a real change, so assigning the same text again keeps the links.
            if (SetAndNotify(ref _strWebPage, value, nameof(WebPage))) {
               UpdatePathType();
               Source_UpdateMessage();
               Background_Cancel(true);
            }
         }
      }
      public bool WebPageEnabled {
         get {
            return _importSource == ImportSource.WebPage;
         }
      }
      public string FilePath {
         get {
            return _strFilePath;
         }
         set {
            // Same invalidation as WebPage. The type found for this path also feeds UseLinkPath,
            // which is true when a file source is classified as a web page.
            if (SetAndNotify(ref _strFilePath, value, nameof(FilePath))) {
               UpdatePathType();
               Source_UpdateMessage();
               Background_Cancel(true);
            }
         }
      }
      public bool FilePathEnabled {
         get {
            return _importSource == ImportSource.File;
         }
      }
      public string DirectoryPath {
         get {
            return _strDirectoryPath;
         }
         set {
            // UpdatePathType also uses this path for the Favorites source, but the Favorites fetch
            // itself reads the system Favorites folder.
            if (SetAndNotify(ref _strDirectoryPath, value, nameof(DirectoryPath))) {
               UpdatePathType();
               Source_UpdateMessage();
               Background_Cancel(true);
            }
         }
      }
      public bool DirectoryPathEnabled {
         get {
            return _importSource == ImportSource.Directory;
         }
      }
      public bool OutlookEnabled {
         get {
            return OUT_Inst.IsAvailable();
         }
      }
      public string OutlookPath {
         get {
            return _strOutlookPath;
         }
         set {
            // UpdatePathType gives Unknown for the Outlook source, so its validity comes from
            // FolderIsValidPath instead of the path type.
            if (SetAndNotify(ref _strOutlookPath, value, nameof(OutlookPath))) {
               UpdatePathType();
               Source_UpdateMessage();
               Background_Cancel(true);
            }
         }
      }
      public bool IncludeFolders {
         get {
            return _bIncludeFolders;
         }
         set {
            // Rebuilds the preview tree from the held raw links without fetching again. If nothing
            // has been fetched yet, the new flag is used when the extract completes.
            if (SetAndNotify(ref _bIncludeFolders, value, nameof(IncludeFolders))) {
               if (_listLinks != null) {
                  _linksAnchorModel.Links = LinkExToTreeMapper.Transform(_listLinks, _bIncludeFolders, UseLinkPath);
               }
            }
         }
      }
      /// <summary>
      /// True only for the File source when its path was classified as PathType.WEBPage. It is
      /// passed to the tree mapper both when an extract completes and when IncludeFolders changes.
      /// </summary>
      public bool UseLinkPath {
         get {
            if (_importSource == ImportSource.File) {
               switch (_pathType) {
                  case PathType.WEBPage:
                     return true;
               }
            }
            return false;
         }
      }
      public ITracker TaskTrack {
         get {
            return _trackerLinks;
         }
         // Assigning a tracker resets the progress text and count and starts the timer; assigning
         // null stops it. The completion handlers set null before reading results, which makes
         // Background_IsActive false so Import can become available.
         set {
            if (SetAndNotify(ref _trackerLinks, value, nameof(TaskTrack))) {
               ProgressMessage = string.Empty;
               ProgressLinkCount = 0;
               _timerUpdate.IsEnabled = _trackerLinks != null;
               RaisePropertyChanged(nameof(ShowLinkProgress));
            }
         }
      }
      public int ProgressLinkCount {
         get {
            return _progressLinkCount;
         }
         set {
            SetAndNotify(ref _progressLinkCount, value, nameof(ProgressLinkCount));
         }
      }
      public string ProgressMessage {
         get {
            return _progressMessage;
         }
         set {
            SetAndNotify(ref _progressMessage, value, nameof(ProgressMessage));
         }
      }
      /// <summary>
      /// Visible only while a tracker is held and it reports that it is not completed.
      /// </summary>
      public bool ShowLinkProgress {
         get {
            if (_trackerLinks == null) {
               return false;
            }
            return _trackerLinks.IsCompleted() == false;
         }
      }
      public bool HaveFirefox {
         get {
            // Each availability flag queries browser storage on every read; nothing is cached.
            return FirefoxStorage.HaveFirefox();
         }
      }
      public bool HaveChrome {
         get {
            return ChromeStorage.HaveChrome(BrowserClass.Chrome);
         }
      }
      public bool HaveBrave {
         get {
            return ChromeStorage.HaveChrome(BrowserClass.Brave);
         }
      }
      public bool HaveEdge {
         get {
            return ChromeStorage.HaveChrome(BrowserClass.Edge);
         }
      }
      /// <summary>
      /// Settings are saved for every parameter, including a cancel. Only "Import" copies the
      /// selections into the parameters and returns true.
      /// </summary>
      public bool? CompleteOperation(string parameter) {
         SettingsSave();
         switch (parameter) {
            case "Import":
               UpdateReturnParams();
               return true;
            default:
               return false;
         }
      }
      /// <summary>
      /// Import needs the preview page, no held tracker and at least one checked link. Every other
      /// parameter is allowed.
      /// </summary>
      public bool CanCompleteOperation(string parameter) {
         switch (parameter) {
            case "Import":
               return _importPage == ImportPage.PreviewLinks && Background_IsActive() == false && _linksAnchorModel.LinksChecked.Count > 0;
            default:
               return true;
         }
      }
      /// <summary>
      /// Each command is created on first read and then cached, so bindings share a single
      /// instance.
      /// </summary>
      public RelayCommand CommandOpenLink {
         get {
            return _cmdOpenLink ?? (_cmdOpenLink = new RelayCommand(ActionOpenLink));
         }
      }
      public RelayCommand CommandBrowseDocument {
         get {
            return _relayCmdBrowseDocument ?? (_relayCmdBrowseDocument = new RelayCommand(ActionBrowseDocument, ActionCanBrowseDocument));
         }
      }
      public RelayCommand CommandBrowseFile {
         get {
            return _relayCmdBrowseFile ?? (_relayCmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile));
         }
      }
      public RelayCommand CommandBrowseDirectory {
         get {
            return _relayCmdBrowseDirectory ?? (_relayCmdBrowseDirectory = new RelayCommand(ActionBrowseDirectory, ActionCanBrowseDirectory));
         }
      }
      public RelayCommand CommandBrowseOutlook {
         get {
            return _relayCmdBrowseOutlook ?? (_relayCmdBrowseOutlook = new RelayCommand(ActionBrowseOutlook, ActionCanBrowseOutlook));
         }
      }
      public RelayCommand CommandPrevious {
         get {
            return _relayCmdPrevious ?? (_relayCmdPrevious = new RelayCommand(ActionPrevious, ActionCanPrevious));
         }
      }
      public RelayCommand CommandNext {
         get {
            return _relayCmdNext ?? (_relayCmdNext = new RelayCommand(ActionNext, ActionCanNext));
         }
      }
      public RelayCommand CommandExpandFolders {
         get {
            return _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders));
         }
      }
      public RelayCommand CommandPreviewCheck {
         get {
            return _relayCmdPreviewCheck ?? (_relayCmdPreviewCheck = new RelayCommand(ActionPreviewCheck, ActionCanPreviewCheck));
         }
      }
      public RelayCommand CommandPreviewExpand {
         get {
            return _relayCmdPreviewExpand ?? (_relayCmdPreviewExpand = new RelayCommand(ActionPreviewExpand, ActionCanPreviewExpand));
         }
      }
      // open link
      private void ActionOpenLink(object objParams) {
         // Only a non-empty string parameter is acted on. It bubbles up through the zone as a
         // request to open the link in a browser.
         string strURL = objParams as string;
         if (string.IsNullOrEmpty(strURL) == false) {
            Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strURL));
         }
      }
      // document
      private void ActionBrowseDocument(object objParams) {
         MsgShowSaveFile msgParams = new MsgShowSaveFile {
            Title = "Create WebLynx File",
            Filter = "WebLynx File (*.linker)|*.linker|All Files (*.*)|*.*",
            FileName = DocumentFilePath,
            CheckFileExists = false,
            CheckPathExists = true
         };
         // DocumentFilePath is updated only when the mediator handled the dialog and the user
         // proceeded. Its setter then rebuilds the message. CheckFileExists is off because the
         // file is to be created.
         if (ZoneApplication.Current.Mediator.SendOne(this, msgParams) && msgParams.Proceed) {
            DocumentFilePath = msgParams.FileName;
         }
      }
      private bool ActionCanBrowseDocument(object objParam) {
         return true;
      }
      // file
      private void ActionBrowseFile(object objParams) {
         // Repeats the check in ActionCanBrowseFile, so a direct Execute under another source does
         // nothing.
         if (_importSource == ImportSource.File) {
            MsgShowOpenFile msgParams = new MsgShowOpenFile {
               Title = "Open Import File",
               Filter = "WebLynx Exchange File (*.lnkxch)|*.lnkxch|HTML Documents (*.htm,*.html)|*.htm;*.html|XML Document (*.xml)|*.xml|Outertech Linkman (*.lmd)|*.lmd|All Files (*.*)|*.*",
               FileName = FilePath
            };
            if (ZoneApplication.Current.Mediator.SendOne(this, msgParams) && msgParams.Proceed) {
               FilePath = msgParams.FileName;
            }
         }
      }
      private bool ActionCanBrowseFile(object objParam) {
         return _importSource == ImportSource.File;
      }
      // directory
      private void ActionBrowseDirectory(object objParams) {
         if (_importSource == ImportSource.Directory) {
            MsgShowOpenFolder msgParams = new MsgShowOpenFolder() {
               Description = "Select a folder to import files from",
               SelectedPath = DirectoryPath
            };
            if (ZoneApplication.Current.Mediator.SendOne(this, msgParams) && msgParams.Proceed) {
               DirectoryPath = msgParams.SelectedPath;
            }
         }
      }
      private bool ActionCanBrowseDirectory(object objParam) {
         return _importSource == ImportSource.Directory;
      }
      // outlook
      private void ActionBrowseOutlook(object objParams) {
         if (_importSource == ImportSource.Outlook) {
            // Outlook is started on demand; when it is unavailable, nothing happens. A null or
            // empty folder result leaves OutlookPath unchanged.
            Application appOutlook = Outlook_Ensure();
            if (appOutlook != null) {
               string strSelectedFolder = appOutlook.SelectFolder();
               if (string.IsNullOrEmpty(strSelectedFolder) == false) {
                  OutlookPath = strSelectedFolder;
               }
            }
         }
      }
      private bool ActionCanBrowseOutlook(object objParam) {
         return _importSource == ImportSource.Outlook && OUT_Inst.IsAvailable();
      }
      // navigation
      private void ActionPrevious(object objParams) {
         // From the preview page, Back goes to tags when a document allows refining and otherwise
         // goes straight to the source page, mirroring ActionNext. The page change does not touch
         // ImportMessage, so it is cleared here.
         switch (_importPage) {
            case ImportPage.SelectFolder:
               CurrentPage = ImportPage.SelectSource;
               break;
            case ImportPage.SelectTags:
               CurrentPage = ImportPage.SelectFolder;
               break;
            case ImportPage.PreviewLinks:
               CurrentPage = Target_CanRefine() ? ImportPage.SelectTags : ImportPage.SelectSource;
               break;
         }
         ImportMessage = string.Empty;
      }
      /// <summary>
      /// Back is disabled only on the first page.
      /// </summary>
      private bool ActionCanPrevious(object objParam) {
         switch (_importPage) {
            case ImportPage.SelectFolder:
            case ImportPage.SelectTags:
            case ImportPage.PreviewLinks:
               return true;
            default:
               return false;
         }
      }
      private void ActionNext(object objParam) {
         switch (_importPage) {
            case ImportPage.SelectSource:
               // For example, with no document, SelectSource moves directly to PreviewLinks, and
               // the CurrentPage setter then starts the fetch.
               CurrentPage = Target_CanRefine() ? ImportPage.SelectFolder : ImportPage.PreviewLinks;
               break;
            case ImportPage.SelectFolder:
               CurrentPage = ImportPage.SelectTags;
               break;
            case ImportPage.SelectTags:
               CurrentPage = ImportPage.PreviewLinks;
               break;
         }
         ImportMessage = string.Empty;
      }
      /// <summary>
      /// Leaving the source page needs a valid target and a valid source. The preview page is last,
      /// so Next is off there, while the folder and tag pages always allow it.
      /// </summary>
      private bool ActionCanNext(object objParam) {
         switch (_importPage) {
            case ImportPage.SelectSource:
               return (Target_IsValid() && Source_IsValid());
            case ImportPage.PreviewLinks:
               return false;
            default:
               return true;
         }
      }
      // expand
      private void ActionExpandFolders(object objParams) {
         // The parameter picks an expansion depth, with "none" given as the fallback. "none"
         // expands 1 layer and each "lN" expands N+1 layers, so "l2" gives 3; "all" passes
         // int.MaxValue. Unknown values do nothing.
         string strType = objParams.GetParameter("none");
         switch (strType) {
            case "all":
               _folderSelectSingle.ExpandLayers(int.MaxValue);
               break;
            case "none":
               _folderSelectSingle.ExpandLayers(1);
               break;
            case "l1":
               _folderSelectSingle.ExpandLayers(2);
               break;
            case "l2":
               _folderSelectSingle.ExpandLayers(3);
               break;
            case "l3":
               _folderSelectSingle.ExpandLayers(4);
               break;
            case "l4":
               _folderSelectSingle.ExpandLayers(5);
               break;
         }
      }
      private bool ActionCanExpandFolders(object objParam) {
         return true;
      }
      // preview
      private void ActionPreviewCheck(object objParam) {
         // The preview check and expand commands forward both Execute and CanExecute to the
         // current link model's own commands.
         _linksAnchorModel.CommandCheckItems.Execute(objParam);
      }
      private bool ActionCanPreviewCheck(object objParam) {
         return _linksAnchorModel.CommandCheckItems.CanExecute(objParam);
      }
      private void ActionPreviewExpand(object objParam) {
         _linksAnchorModel.CommandExpandFolders.Execute(objParam);
      }
      private bool ActionCanPreviewExpand(object objParam) {
         return _linksAnchorModel.CommandExpandFolders.CanExecute(objParam);
      }
      // event handler
      private void _timerUpdate_Tick(object sender, EventArgs e) {
         if (_trackerLinks == null) {
            _timerUpdate.IsEnabled = false;
            return;
         }
         ProgressMessage = _trackerLinks.GetStatusMessage();
         ProgressLinkCount = _trackerLinks.TaskPosition;
      }
      /// <summary>
      /// Checking or unchecking a link changes whether Import can run, so WPF is asked to requery
      /// every CanExecute.
      /// </summary>
      private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e) {
         CommandManager.InvalidateRequerySuggested();
      }
      // target
      private bool Target_IsValid() {
         if (HaveDocument == true) {
            return true;
         }
         return _strDocumentFilePath.EnsureExtension(".linker").IsValidNewLocation();
      }
      /// <summary>
      /// The folder and tag pages apply only when importing into a supplied document.
      /// </summary>
      private bool Target_CanRefine() {
         return HaveDocument == true;
      }
      // source
      private void Source_Initialise(ImportSource importSource, string strInitialPath) {
         if (string.IsNullOrEmpty(strInitialPath)) {
            return;
         }
         switch (importSource) {
            case ImportSource.File:
               FilePath = strInitialPath;
               break;
            case ImportSource.Directory:
               DirectoryPath = strInitialPath;
               break;
            case ImportSource.Outlook:
               OutlookPath = strInitialPath;
               break;
         }
         ImportMode = importSource;
      }
      /// <summary>
      /// Clipboard needs data now, File and Directory need a recognised path type, and Outlook
      /// starts the application if needed and asks it to validate the folder path. Every other
      /// source falls through as valid.
      /// </summary>
      private bool Source_IsValid() {
         switch (_importSource) {
            case ImportSource.Clipboard:
               return InteractiveExchange.HasClipboardData();
            case ImportSource.File:
            case ImportSource.Directory:
               return _pathType != PathType.Unknown;
            case ImportSource.Outlook:
               Application appOutlook = Outlook_Ensure();
               return appOutlook != null && appOutlook.FolderIsValidPath(OutlookPath);
         }
         return true;
      }
      /// <summary>
      /// Called on entering the preview page, and links already held are reused. When the web
      /// address changes on cleaning, the WebPage setter's cancel runs before the fetch starts, so
      /// the new fetch is not cancelled.
      /// </summary>
      private void Source_CheckFetch() {
         if (_listLinks != null) {
            return; // short circuit
         }
         switch (_importSource) {
            case ImportSource.Clipboard:
               FetchClipboard();
               break;
            case ImportSource.WebPage:
               WebPage = URLHelper.CleanURL(_strWebPage);
               StartFetchLink(_strWebPage);
               break;
            case ImportSource.File:
               StartImportExtract(_strFilePath, null);
               break;
            case ImportSource.Directory:
               StartImportExtract(_strDirectoryPath, null);
               break;
            case ImportSource.Outlook:
               StartImportExtract(_strOutlookPath, null);
               break;
            case ImportSource.Favorites:
               // Favorites reads the user's special Favorites folder, not DirectoryPath.
               StartImportExtract(Environment.GetFolderPath(Environment.SpecialFolder.Favorites), null);
               break;
            case ImportSource.Firefox:
               // The browser sources pass every link file their storage lists to one extract.
               StartImportExtract(FirefoxStorage.GetLinkFiles().ToArray(), null);
               break;
            case ImportSource.Chrome:
               StartImportExtract(ChromeStorage.GetLinkFiles(BrowserClass.Chrome).ToArray(), null);
               break;
            case ImportSource.Brave:
               StartImportExtract(ChromeStorage.GetLinkFiles(BrowserClass.Brave).ToArray(), null);
               break;
            case ImportSource.Edge:
               StartImportExtract(ChromeStorage.GetLinkFiles(BrowserClass.Edge).ToArray(), null);
               break;
         }
      }
      /// <summary>
      /// Adds one line per problem: the document line first when no document was supplied, then the
      /// line for the current source, with line breaks only between lines. An empty result hides
      /// the message. For example, an invalid document path with an empty clipboard gives two
      /// lines. When Outlook is unavailable, no Outlook line is added.
      /// </summary>
      private void Source_UpdateMessage() {
         StringBuilder sb = new StringBuilder();
         if (HaveDocument == false) {
            if (_strDocumentFilePath.EnsureExtension(".linker").IsValidNewLocation() == false) {
               sb.Append("Please enter a valid WebLynx document file");
            }
         }
         switch (_importSource) {
            case ImportSource.Clipboard:
               if (InteractiveExchange.HasClipboardData() == false) {
                  if (sb.Length > 0) {
                     sb.AppendLine();
                  }
                  sb.Append("The clipboard is empty - please choose another source");
               }
               break;
            case ImportSource.WebPage:
               if (_pathType != PathType.WEBPage) {
                  if (sb.Length > 0) {
                     sb.AppendLine();
                  }
                  sb.Append("Please select a source web page");
               }
               break;
            case ImportSource.File:
               if (_pathType != PathType.File) {
                  if (sb.Length > 0) {
                     sb.AppendLine();
                  }
                  sb.Append("Please select an existing source file");
               }
               break;
            case ImportSource.Directory:
               if (_pathType != PathType.Directory) {
                  if (sb.Length > 0) {
                     sb.AppendLine();
                  }
                  sb.Append("Please select an existing source directory");
               }
               break;
            case ImportSource.Outlook:
               Application appOutlook = Outlook_Ensure();
               if (appOutlook != null && appOutlook.FolderIsValidPath(OutlookPath) == false) {
                  if (sb.Length > 0) {
                     sb.AppendLine();
                  }
                  sb.Append("Please select a valid Outlook source path");
               }
               break;
         }
         ImportMessage = sb.ToString();
      }
      // background
      private bool Background_IsActive() {
         return _trackerLinks != null;
      }
      /// <summary>
      /// With killData, the held raw links are dropped so the next visit to the preview page
      /// fetches again. The preview tree itself is not cleared here.
      /// </summary>
      private void Background_Cancel(bool killData) {
         if (_trackerLinks != null) {
            _trackerLinks.Cancel();
         }
         if (killData) {
            _listLinks = null;
         }
      }
      // path types
      private void UpdatePathType() {
         switch (_importSource) {
            case ImportSource.WebPage:
               _pathType = ExchangeProcessor.GetImportPathType(_importSource, _strWebPage);
               break;
            case ImportSource.File:
               _pathType = ExchangeProcessor.GetImportPathType(_importSource, _strFilePath);
               break;
            case ImportSource.Directory:
            case ImportSource.Favorites:
               _pathType = ExchangeProcessor.GetImportPathType(_importSource, _strDirectoryPath);
               break;
            default:
               _pathType = PathType.Unknown;
               break;
         }
      }
      // messages
      private void UpdateMessage() {
         // Sets the page's instruction text. It is called on every page change and whenever
         // Parameters is assigned.
         switch (_importPage) {
            case ImportPage.SelectSource:
               ImportDescription = "Select the source from which to import";
               break;
            case ImportPage.SelectFolder:
               ImportDescription = "Select or create the folder in which to place imported links";
               break;
            case ImportPage.SelectTags:
               ImportDescription = "Select or create any tags to apply to imported links";
               break;
            case ImportPage.PreviewLinks:
               ImportDescription = "Check the links before import";
               break;
         }
      }
      // [C:ClipboardData]
      private void FetchClipboard() {
         string strData = null;
         strData = InteractiveExchange.GetClipboardText();
         if (string.IsNullOrEmpty(strData) == false) {
            string strURL = null;
            ParameterBag paramsHTML = Functions.ExtractHTMLExchangeHeaders(strData);
            strURL = paramsHTML["SourceURL"];
            strData = paramsHTML.GetValue("#Content#", strData);
            StartImportExtract(strURL, strData);
         }
      }
      // [I:WebPage]
      private void StartFetchLink(string strURL) {
         // The returned tracker becomes TaskTrack, which starts progress polling and marks the
         // background as active.
         ILinkerResourceService resources = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
         this.TaskTrack = resources.AquisitionManager.FetchPage(strURL, AsyncFetchLinkComplete);
      }
      /// <summary>
      /// Handling is posted to the WPF dispatcher so the bound properties are changed on the UI
      /// thread.
      /// </summary>
      private void AsyncFetchLinkComplete(ITracker tracker) {
         Delegate onFetch = new Action<ITracker>(SyncFetchLinkComplete);
         System.Windows.Application.Current.Dispatcher.BeginInvoke(onFetch, tracker);
      }
      /// <summary>
      /// A fetch whose tracker has been replaced is ignored. Otherwise the tracker is cleared, and
      /// the fetched text, with the response URL as its source, is handed to a new extract that
      /// becomes the next TaskTrack. The buffer is disposed only after it has been turned into a
      /// string.
      /// </summary>
      private void SyncFetchLinkComplete(ITracker tracker) {
         if (tracker != _trackerLinks) {
            return;
         }
         this.TaskTrack = null;
         try {
            ResultFetchTextBuffer result = null;
            string strURL = null;
            result = tracker.Result as ResultFetchTextBuffer;
            if (result != null) {
               strURL = result.ResponseURL;
               StartImportExtract(strURL, result.TextBuffer.ToString());
               result.Dispose();
            }
         }
         catch (Exception) { }
         CommandManager.InvalidateRequerySuggested();
      }
      // [I:FileImportPath]
      // [I:DirectoryImportPath]
      // [I:OutlookFolder]
      // [I:IEFavourites]
      // [I:FirefoxBookmarks]
      // [I:ChromeBookmarks]
      // [I:BraveBookmarks]
      // [I:EdgeBookmarks]
      private void StartImportExtract(string strSourcePath, string strSourceText) {
         // A single path is wrapped in a one-element array. The current _importSource tells the
         // extractor how to read it. For clipboard and web page sources, the path is the source
         // URL and strSourceText holds the content.
         TaskTrack = AsyncExchangeShared.StartImportExtract(new string[] { strSourcePath }, strSourceText, _importSource, AsyncImportExtractComplete);
      }
      private void StartImportExtract(string[] strSourcePaths, string strSourceText) {
         TaskTrack = AsyncExchangeShared.StartImportExtract(strSourcePaths, strSourceText, _importSource, AsyncImportExtractComplete);
      }
      /// <summary>
      /// Like the fetch callback, the extract completion is moved onto the UI dispatcher before it
      /// touches bound state.
      /// </summary>
      private void AsyncImportExtractComplete(ITracker<ImportExtractResult> tracker) {
         Delegate onImport = new Action<ITracker<ImportExtractResult>>(SyncImportExtractComplete);
         System.Windows.Application.Current.Dispatcher.BeginInvoke(onImport, tracker);
      }
      /// <summary>
      /// Returns when the zone change has removed the link model. For the current tracker, it
      /// stores the raw links, builds the tree with the current IncludeFolders and UseLinkPath, and
      /// reports an empty result through ImportMessage. The requery at the end updates Import,
      /// which waited for the tracker to be cleared.
      /// </summary>
      private void SyncImportExtractComplete(ITracker<ImportExtractResult> tracker) {
         if (_linksAnchorModel == null) {
            return;
         }
         // An extract that was cancelled or replaced finishes later; its result is dropped, as
         // for the page fetch.
         if (tracker != _trackerLinks) {
            return;
         }
         ImportExtractResult result = null;
         this.TaskTrack = null;
         result = tracker?.Result;
         if (result != null) {
            _listLinks = result.Links;
            _linksAnchorModel.Links = LinkExToTreeMapper.Transform(_listLinks, this.IncludeFolders, this.UseLinkPath);
            if (_listLinks.Count == 0) {
               ImportMessage = "No links found.";
            }
         }
         CommandManager.InvalidateRequerySuggested();
      }
      // outlook
      private Application Outlook_Ensure() {
         if (_appOutlook == null) {
            if (OUT_Inst.IsAvailable()) {
               _appOutlook = OUT_Inst.Create();
            }
         }
         return _appOutlook;
      }
      /// <summary>
      /// Disposes through IDisposable and forgets the instance, so a later Outlook_Ensure creates a
      /// new one.
      /// </summary>
      private void Outlook_Close() {
         if (_appOutlook != null) {
            ((IDisposable)_appOutlook).Dispose();
            _appOutlook = null;
         }
      }
      // settings
      private void SettingsLoad() {
         _strDocumentFilePath = ViewSettings.GetValue("DocumentPath", string.Empty);
         _importSource = ViewSettings.GetValue("Source", ImportSource.Clipboard);
         _strWebPage = ViewSettings.GetValue("WebPage", string.Empty);
         _strFilePath = ViewSettings.GetValue("FilePath", string.Empty);
         _strDirectoryPath = ViewSettings.GetValue("DirectoryPath", string.Empty);
         _strOutlookPath = ViewSettings.GetValue("OutlookPath", string.Empty);
         _bIncludeFolders = ViewSettings.GetValue("IncludeFolders", true);
      }
      /// <summary>
      /// The keys must match those read in SettingsLoad, or saved values are not restored.
      /// </summary>
      private void SettingsSave() {
         ViewSettings["DocumentPath"] = _strDocumentFilePath;
         ViewSettings["Source"] = _importSource;
         ViewSettings["WebPage"] = _strWebPage;
         ViewSettings["FilePath"] = _strFilePath;
         ViewSettings["DirectoryPath"] = _strDirectoryPath;
         ViewSettings["OutlookPath"] = _strOutlookPath;
         ViewSettings["IncludeFolders"] = _bIncludeFolders;
      }
      /// <summary>
      /// Stores a read-only set of the checked links, the selected folder and tag path when the
      /// child models have parameters, and the document path after EnsureExtension(".linker").
      /// </summary>
      private void UpdateReturnParams() {
         _importParams.LinksChecked = new ReadOnlySet<Linker.Engine.Exchange.Model.LinkEx>(_linksAnchorModel.LinksChecked, true);
         _importParams.FolderSelected = _folderSelectSingle?.Parameters?.FolderSelected;
         _importParams.TagsSelected = _tagSelect?.Parameters?.MakeTagPath();
         _importParams.NewDocumentPath = _strDocumentFilePath.EnsureExtension(".linker");
      }
      // Support
      public enum ImportPage {
         SelectSource,
         SelectFolder,
         SelectTags,
         PreviewLinks
      }
   }
}

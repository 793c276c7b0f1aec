/*
 * Main window view model. It holds the one open link document and a separate landing-zone
 * document, turns their background task, sync and link-count events into UI notifications, and
 * swaps the centre, link and quick panels as state changes. A 100 ms dispatcher timer drives the
 * model. Each tick it applies work deferred through the _bUpdateMode flag, pumps the
 * RefreshManager that redraws registered panels, and copies sync status into bindable properties.
 * Events raised by workers are posted to the application dispatcher before they touch trackers or
 * raise property changes. New, open and close all go through the private LinkerDocument setter,
 * which detaches the old document's handlers before it attaches the new ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Events;
using Linker.Engine.AutoFile;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Helper;
using Linker.Engine.Interfaces;
using Linker.Engine.Services;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Mapper;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Macro;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Export;
using Linker.WPFGUI.WindowViewModel.Export.Params;
using Linker.WPFGUI.WindowViewModel.Import;
using Linker.WPFGUI.WindowViewModel.Import.Params;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;
using Linker.WPFGUI.WindowViewModel.Main.PanelPopup;
using Linker.WPFGUI.WindowViewModel.OnlineBucket;
using Linker.WPFGUI.WindowViewModel.OnlineBucket.Params;
using Linker.WPFGUI.WindowViewModel.OnlineLogin;
using Linker.WPFGUI.WindowViewModel.OnlineLogin.Params;
using Linker.WPFGUI.WindowViewModel.Options;
using Linker.WPFGUI.WindowViewModel.Options.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.ApplicationCore.Boot.Messages;

namespace Linker.WPFGUI.WindowViewModel.Main
{
    /// <summary>
    /// Also implements IDocumentSource. OnZoneChanged stores this instance in the zone registry,
    /// and the panel view models it creates receive AreaZone rather than a reference to this class.
    /// </summary>
    public class WindowMainModel : LinkerWindowViewModel, IDocumentSource
    {
        #region Non-Public Members

        #region Data Members

        /// <summary>
        /// Path of the open document. It starts empty and Document_Close sets it to null.
        /// Document_UpdateTitle treats null and empty the same way and shows "No document".
        /// </summary>
        private string _strFileName = string.Empty;
        /// <summary>
        /// Initial window title. Document_UpdateTitle replaces it when a document is created,
        /// opened or closed.
        /// </summary>
        private string _strInstanceTitle = "Garridor WebLynx";
        /// <summary>
        /// Panels and source sub-models are added to this manager as they are assigned and removed
        /// when replaced. MarkForRefresh only records a request; the request reaches the panels
        /// when the timer tick calls Pump.
        /// </summary>
        private readonly RefreshManager _refreshManager = new RefreshManager();

        /// <summary>
        /// Command backing fields stay null until the matching Command property is first read. That
        /// read creates the RelayCommand once and caches it here.
        /// </summary>
        private RelayCommand _cmdNew = null;
        private RelayCommand _cmdOpen = null;
        private RelayCommand _cmdClose = null;

        private RelayCommand _cmdStartCheckLinks = null;
        private RelayCommand _cmdStartFetchIcons = null;
        private RelayCommand _cmdStartAutoFileLinks = null;
        private RelayCommand _cmdStartSync = null;

        private RelayCommand _cmdShowSourcePanel = null;
        private RelayCommand _cmdShowUtilityPanel = null;
        private RelayCommand _cmdShowLinkPanel = null;
        private RelayCommand _cmdAddTagShowLinkPanel = null;
        private RelayCommand _cmdShowEditAutoFile = null;

        private RelayCommand _cmdShowExportExternal = null;

        private RelayCommand _cmdShowImportExchange = null;
        private RelayCommand _cmdShowImportExternal = null;
        private RelayCommand _cmdShowImportSite = null;

        private RelayCommand _cmdShowLogin = null;
        private RelayCommand _cmdShowOnline = null;

        private RelayCommand _cmdShowOptions = null;

        private RelayCommand _cmdAbout = null;
        private RelayCommand _cmdCheckLicense = null;
        private RelayCommand _cmdCheckVersion = null;
        private RelayCommand _cmdManageLicenses = null;

        /// <summary>
        /// The user's document. Change it only through the LinkerDocument setter, so that each
        /// event subscription has a matching unsubscription and the old document is closed.
        /// </summary>
        private LinkerDocument _linkerDocument = null;
        /// <summary>
        /// Landing-zone document, fetched from ILinkerResourceService on the timer tick while this
        /// is null. Only its task starting and complete events are handled here.
        /// </summary>
        private LinkerDocument _linkerDocumentLZ = null;
        private MRUFileCollection _mruFiles = null;
        private LinkSourceViewModel _sourceSelector = null;
        private ICenterPanel _currentCenterPanel = null;
        private ILinkPanel _currentLinkPanel = null;


        /// <summary>
        /// The effective quick panel is the auto type whenever that is not None, otherwise the user
        /// type. Task notifications can therefore force the Tasks panel open, and when they stop
        /// the user's own choice shows again.
        /// </summary>
        private QuickPanelType _userQuickPanelType = QuickPanelType.None;
        private QuickPanelType _autoQuickPanelType = QuickPanelType.None;
        private IPopupPanel _currantPopupPanel = null;
        /// <summary>
        /// Shared store of task trackers and messages. Processor handlers add to it,
        /// PanelTasksModel is built over it, and the timer purges it and reads ShowNotifications to
        /// drive AutoQuickPanelType.
        /// </summary>
        private readonly NotificationModel _trackerCollection = new NotificationModel();


        /// <summary>
        /// Located the first time a document is assigned and then kept. Its StatusChanged handler
        /// is attached for each document and detached when the document is cleared.
        /// </summary>
        private ITrafficMonitorService _trafficMonitorService = null;

        /// <summary>
        /// Read from the user setting "Sync/Activated" (default true) in SettingsMainLoad. It is
        /// passed to every StartServices call on the main document.
        /// </summary>
        private bool _syncActivated = false;
        /// <summary>
        /// Null while there is no document or no sync manager. The timer copies the manager's state
        /// here on each tick through SyncState.
        /// </summary>
        private ManagerState? _syncState = null;
        private string _syncBucket = string.Empty;

        private readonly ThreadActivityCollection _threadActivity = null;

        /// <summary>
        /// Starts true and is later set from the traffic monitor status. CanCheckLinks and
        /// CanFetchIcons return false while it is false.
        /// </summary>
        private bool _bHaveInternet = true;
        /// <summary>
        /// Index of the selected command tab. It goes back to 0 whenever the link source or the
        /// link selection changes.
        /// </summary>
        private int _intCurrentCommandTab = 0;

        /// <summary>
        /// Panel sizes. SettingsMainLoad reads them from ViewSettings and SettingsMainSave writes
        /// them back as whole numbers. The property setters clamp them to minimum sizes.
        /// </summary>
        private GridLength _intSourcePanelWidth;
        private GridLength _intLinkPanelWidthSmall;
        private GridLength _intLinkPanelWidthLarge;
        private GridLength _intQuickPanelHeight;

        /// <summary>
        /// Dirty flag set by a license change, a document swap or a link-count change. The next
        /// timer tick clears it and then reapplies the application mode, restarts services, raises
        /// HaveDocumentUpdate, refreshes the document message and requeries commands, once for any
        /// number of triggering events.
        /// </summary>
        private bool _bUpdateMode = false;
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        #endregion

        #region Construction

        /// <summary>
        /// SettingsMainLoad only sets panel sizes and SyncActivated, so running it before
        /// _threadActivity is created is harmless. The timer is started only outside design mode,
        /// so the designer never runs ticks that reach ZoneApplication services.
        /// </summary>
        public WindowMainModel() : base()
        {
            SettingsMainLoad();
            _threadActivity = new ThreadActivityCollection();

            if (!BaseCoreViewModel.InDesignMode())
            {
                _timerUpdate.Tick += _timerUpdate_Tick;
                // At 100 ms the deferred updates, refresh pumping, sync status mirroring and
                // tracker purging each run about ten times a second.
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
                _timerUpdate.IsEnabled = true;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Clearing LinkerDocumentLZ first detaches its task handlers. Panel sizes are saved before
        /// Document_Close, whose LinkerDocument setter stores the sync refresh token and closes the
        /// document. The timer handler is removed before base disposal.
        /// </summary>
        protected override void DisposeObject()
        {
            LinkerDocumentLZ = null;
            
            SettingsMainSave();
            Document_Close();

            if (!BaseCoreViewModel.InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
            }
            base.DisposeObject();
        }

        #endregion

        protected override void OnViewActivated()
        {
            // A null target with ResetToDefaults and no link list is recorded here and reaches the
            // panels on the next Pump. MRUClean does nothing if the MRU list has not been loaded
            // yet.
            _refreshManager.MarkForRefresh(null, DisplayElements.ResetToDefaults, null);
            MRUClean();

            base.OnViewActivated();
        }

        protected override void OnZoneChanging()
        {
            // Both setters use Zone.Registery and remove items from the refresh manager. They are
            // therefore cleared while the old zone is still attached, before the base class
            // switches zones.
            if (Zone != null)
            {
                SourceSelector = null;
                CenterPanel = null;
            }
            base.OnZoneChanging();
        }

        protected override void OnZoneChanged()
        {
            if (Zone != null)
            {
                // Handlers are registered on the new zone's mediator. The source selector is
                // created after the registry holds this instance, and its setter also registers it
                // and its three sub-models for refresh.
                Zone.Mediator.Register<MsgOpenBrowserLinks>(this, Handler_OpenLink);
                Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
                Zone.Mediator.Register<MsgSelectedLinksChanged>(this, Handler_LinkSelectionChanged);
                Zone.Mediator.Register<MsgRefreshView>(this, Handler_RefreshView);
                Zone.Mediator.Register<MsgLinkUpdated>(this, Handler_LinkUpdated);        
                
                Zone.Registery.Set(this);

                SourceSelector = new LinkSourceViewModel(AreaZone);
            }

            base.OnZoneChanged();
        }

        protected override void OnLicenseChanged(MsgLicenseChanged licenseChanged)
        {
            // Only the dirty flag is set here. The next timer tick reapplies
            // AppLicenses.ApplicationMode to the document and restarts its services.
            _bUpdateMode = true;
            base.OnLicenseChanged(licenseChanged);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Null after Document_Close, empty before any document has been opened.
        /// </summary>
        public string CurrentDocumentFile => _strFileName;

        /// <summary>
        /// Commands built without a CanExecute predicate (New, Open, About, CheckVersion,
        /// ManageLicenses) are always enabled. The rest are re-evaluated when
        /// CommandManager.InvalidateRequerySuggested is called from the timer and event handlers.
        /// </summary>
        public ICommand CommandNew => _cmdNew ?? (_cmdNew = new RelayCommand(ActionNew));
        public ICommand CommandOpen => _cmdOpen ?? (_cmdOpen = new RelayCommand(ActionOpen));
        public ICommand CommandClose => _cmdClose ?? (_cmdClose = new RelayCommand(ActionClose, CanClose));

        /// <summary>
        /// These take a string parameter that selects between the current selection and all links;
        /// the Action methods below list the accepted values.
        /// </summary>
        public ICommand CommandCheckLinks => _cmdStartCheckLinks ?? (_cmdStartCheckLinks = new RelayCommand(ActionCheckLinks, CanCheckLinks)); 
        public ICommand CommandFetchIcons => _cmdStartFetchIcons ?? (_cmdStartFetchIcons = new RelayCommand(ActionFetchIcons, CanFetchIcons));
        public ICommand CommandAutoFileLinks => _cmdStartAutoFileLinks ?? (_cmdStartAutoFileLinks = new RelayCommand(ActionAutoFileLinks, CanAutoFileLinks));
        public ICommand CommandSync => _cmdStartSync ?? (_cmdStartSync = new RelayCommand(ActionStartSync, CanStartSync));

        public ICommand CommandShowSourcePanel => _cmdShowSourcePanel ?? (_cmdShowSourcePanel = new RelayCommand(ActionShowSourcePanel, CanShowSourcePanel));
        public ICommand CommandShowUtilityPanel => _cmdShowUtilityPanel ?? (_cmdShowUtilityPanel = new RelayCommand(ActionShowUtilityPanel, CanActionShowUtilityPanel));
        public ICommand CommandShowLinkPanel => _cmdShowLinkPanel ?? (_cmdShowLinkPanel = new RelayCommand(ActionShowLinkPanel, CanShowLinkPanel));
        public ICommand CommandAddTagShowLinkPanel => _cmdAddTagShowLinkPanel ?? (_cmdAddTagShowLinkPanel = new RelayCommand(ActionAddTagShowLinkPanel, CanAddTagShowLinkPanel));
        public ICommand CommandShowEditAutoFile => _cmdShowEditAutoFile ?? (_cmdShowEditAutoFile = new RelayCommand(ActionShowEditAutoFile, CanShowEditAutoFile));

        public ICommand CommandShowExportExternal => _cmdShowExportExternal ?? (_cmdShowExportExternal = new RelayCommand(ActionShowExportExternal, CanShowExportExternal));

        public ICommand CommandShowImportExchange => _cmdShowImportExchange ?? (_cmdShowImportExchange = new RelayCommand(ActionShowImportExchange, CanShowImportExchange));
        public ICommand CommandShowImportExternal => _cmdShowImportExternal ?? (_cmdShowImportExternal = new RelayCommand(ActionShowImportExternal, CanShowImportExternal));
        public ICommand CommandShowImportSite => _cmdShowImportSite ?? (_cmdShowImportSite = new RelayCommand(ActionShowImportSite, CanShowImportSite));

        public ICommand CommandShowLogin => _cmdShowLogin ?? (_cmdShowLogin = new RelayCommand(ActionShowLogin, CanShowLogin));
        public ICommand CommandShowOnline => _cmdShowOnline ?? (_cmdShowOnline = new RelayCommand(ActionShowOnline, CanShowOnline));
        
        public ICommand CommandShowOptions => _cmdShowOptions ?? (_cmdShowOptions = new RelayCommand(ActionShowOptions, CanShowOptions));

        public ICommand CommandAbout => _cmdAbout ?? (_cmdAbout = new RelayCommand(ActionAbout));
        public ICommand CommandCheckLicense => _cmdCheckLicense ?? (_cmdCheckLicense = new RelayCommand(ActionCheckLicense, CanCheckLicense));
        public ICommand CommandCheckVersion => _cmdCheckVersion ?? (_cmdCheckVersion = new RelayCommand(ActionCheckVersion));
        public ICommand CommandManageLicenses => _cmdManageLicenses ?? (_cmdManageLicenses = new RelayCommand(ActionManageLicenses));

        public LinkerDocument LinkerDocument
        {
            get { return _linkerDocument; }
            private set
            {
                // Assigning the same document again does nothing, so handlers are never attached
                // twice and a document is never closed while it is still in use.
                if (!Equals(_linkerDocument, value))
                {
                    if (_linkerDocument != null)
                    {
                        // Before the old document closes, a non-empty sync refresh token is
                        // encrypted with PasswordHelper and stored in user settings under
                        // "Sync/RefreshToken".
                        if (!string.IsNullOrEmpty(_linkerDocument.LinkSyncManager?.RefreshToken))
                        {
                            AppFacilities.UserSettings.SetValue("Sync/RefreshToken", PasswordHelper.EncryptString(_linkerDocument.LinkSyncManager.RefreshToken));
                        }

                        // Handlers are removed before Close, so nothing the document raises while
                        // closing reaches this model, and the link check manager is dropped from
                        // the thread activity view.
                        _linkerDocument.AsyncUpdate.Processor.TaskStarting -= Processor_TaskStarting;
                        _linkerDocument.AsyncUpdate.Processor.TaskComplete -= Processor_TaskComplete;
                        _linkerDocument.LinkSyncManager.EntitiesSynced -= LinkSyncManager_EntitiesSynced;
                        _linkerDocument.LinkCountChanged -= _linkerDocument_LinkCountChanged;

                        _threadActivity.LinkCheckManager = null;
                        _linkerDocument.Close();
                        _linkerDocument = null;
                    }

                    // The value returned by the registry Set call is what gets kept, including
                    // when it is null.
                    _linkerDocument = Zone.Registery.Set(value);
                    if (_linkerDocument != null)
                    {
                        // The new document gets the license mode and the sync endpoint, read from
                        // the "SYNC_API" locale place value, before its events are attached.
                        _linkerDocument.ApplicationMode = AppLicenses.ApplicationMode;
                        _linkerDocument.LinkSyncManager.RemoteUrl = AppEnvironment.OnlineLocale.GetPlaceValue("SYNC_API", null);

                        _linkerDocument.AsyncUpdate.Processor.TaskStarting += Processor_TaskStarting;
                        _linkerDocument.AsyncUpdate.Processor.TaskComplete += Processor_TaskComplete;
                        _linkerDocument.LinkSyncManager.EntitiesSynced += LinkSyncManager_EntitiesSynced;
                        _linkerDocument.LinkCountChanged += _linkerDocument_LinkCountChanged;

                        _threadActivity.LinkCheckManager = _linkerDocument.LinkCheckManager;

                        if (_trafficMonitorService == null)
                        {
                            _trafficMonitorService = ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();
                        }
                        // This branch runs for every new document. Removing the handler before
                        // adding it leaves exactly one subscription on the shared monitor.
                        _trafficMonitorService.StatusChanged -= _trafficMonitorService_StatusChanged;
                        _trafficMonitorService.StatusChanged += _trafficMonitorService_StatusChanged;

                        // An existing link list panel is kept as it is; only the start page, or no
                        // panel, is replaced.
                        if (!(CenterPanel is CenterLinkListModel))
                        {
                            CenterPanel = new CenterLinkListModel(AreaZone);
                        }

                        // Starts an asynchronous count. The result comes back through
                        // LinkCountChanged, which raises LinkCountTotal on the dispatcher.
                        StartFetchTotalLinkCount();
                    }
                    else
                    {
                        if (_trafficMonitorService != null)
                        {
                            _trafficMonitorService.StatusChanged -= _trafficMonitorService_StatusChanged;
                        }

                        // Setting None while the user type is already None changes nothing.
                        // Otherwise it closes the user's quick panel, and the link side panel is
                        // removed before the start page is shown.
                        UserQuickPanelType = QuickPanelType.None;
                        CurrentLinkPanel = null;
                        if (!(CenterPanel is CenterStartPageModel))
                        {
                            CenterPanel = new CenterStartPageModel(AreaZone);
                        }
                    }

                    // Both branches end here. The dirty flag queues the deferred work for the next
                    // tick, and every binding that depends on the document is refreshed.
                    _bUpdateMode = true;

                    RaisePropertyChanged(nameof(CenterPanel));

                    RaisePropertyChanged(nameof(LinkCheckEnabled));
                    RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
                    RaisePropertyChanged(nameof(IconDownloadEnabled));
                    RaisePropertyChanged(nameof(SynchronizationEnabled));

                    RaisePropertyChanged(nameof(LinkerDocument));
                    RaisePropertyChanged(nameof(HaveDocument));
                    RaisePropertyChanged(nameof(HaveDocumentUpdate));
                    RaisePropertyChanged(nameof(LinkCountTotal));
                }
            }
        }

        /// <summary>
        /// Unlike LinkerDocument, replacing this value neither closes the old document nor touches
        /// the zone registry; only the processor task events are moved across.
        /// </summary>
        public LinkerDocument LinkerDocumentLZ
        {
            get => _linkerDocumentLZ;

            set
            {
                if (!Equals(_linkerDocumentLZ, value))
                {
                    if (_linkerDocumentLZ != null)
                    {
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting -= LZProcessor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete -= LZProcessor_TaskComplete;
                    }

                    _linkerDocumentLZ = value;

                    if (_linkerDocumentLZ != null)
                    {
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting += LZProcessor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete += LZProcessor_TaskComplete;
                    }
                }
            }
        }

        public string InstanceTitle
        {
            get => _strInstanceTitle;

            set => this.SetAndNotify(ref _strInstanceTitle, value);
        }

        /// <summary>
        /// Reading the list loads it from ILinkerResourceService on first access. Later reads
        /// return the same collection.
        /// </summary>
        public ObservableCollection<MRUFile> MRUFiles
        {
            get
            {
                MRULoad();
                return _mruFiles;
            }
        }

        public LinkSourceViewModel SourceSelector
        {
            get { return _sourceSelector; }

            set
            {
                // The folders, tags and filter sub-models are the refresh targets, not the
                // selector itself. They are moved out of and into the refresh manager together.
                if (!Equals(_sourceSelector, value))
                {
                    if (_sourceSelector != null)
                    {
                        _refreshManager.Remove(_sourceSelector.SourceFolders);
                        _refreshManager.Remove(_sourceSelector.SourceTags);
                        _refreshManager.Remove(_sourceSelector.SourceFilter);
                    }
                    _sourceSelector = Zone.Registery.Set(value);
                    if (_sourceSelector != null)
                    {
                        _refreshManager.Add(_sourceSelector.SourceFolders);
                        _refreshManager.Add(_sourceSelector.SourceTags);
                        _refreshManager.Add(_sourceSelector.SourceFilter);
                    }

                    RaisePropertyChanged(nameof(SourceSelector));
                }
            }
        }

        public ICenterPanel CenterPanel
        {
            get { return _currentCenterPanel; }

            set
            {
                // LinkCountView and LinkCountSelection are raised as well because both read
                // through LinkContainer, which follows this panel.
                if (!Equals(_currentCenterPanel, value))
                {
                    if (_currentCenterPanel != null)
                    {
                        _refreshManager.Remove(_currentCenterPanel);
                    }
                    _currentCenterPanel = Zone.Registery.Set(value);
                    if (_currentCenterPanel != null)
                    {
                        _refreshManager.Add(_currentCenterPanel);
                    }

                    RaisePropertyChanged(nameof(CenterPanel));
                    RaisePropertyChanged(nameof(LinkCountView));
                    RaisePropertyChanged(nameof(LinkCountSelection));
                }
            }
        }

        /// <summary>
        /// Null while the start page or no panel is shown. Most link commands return early or are
        /// disabled in that case.
        /// </summary>
        public CenterLinkListModel LinkContainer => _currentCenterPanel as CenterLinkListModel;

        public ILinkPanel CurrentLinkPanel
        {
            get { return _currentLinkPanel; }

            set
            {
                if (!Equals(_currentLinkPanel, value))
                {
                    if (_currentLinkPanel != null)
                    {
                        _refreshManager.Remove(_currentLinkPanel);
                    }
                    _currentLinkPanel = Zone.Registery.Set(value);
                    if (_currentLinkPanel != null)
                    {
                        _refreshManager.Add(_currentLinkPanel);
                    }

                    RaisePropertyChanged(nameof(CurrentLinkPanel));
                    RaisePropertyChanged(nameof(CurrentLinkPanelType));
                    RaisePropertyChanged(nameof(LinkPanelVisible));
                    RaisePropertyChanged(nameof(LinkPanelWidth));

                    // The link list expands descriptions only when no side panel is open. For
                    // example, closing the Tags panel sets ExpandDescription to true.
                    var linkListModel = CenterPanel as CenterLinkListModel;
                    if (linkListModel != null)
                    {
                        linkListModel.ExpandDescription = _currentLinkPanel == null;
                    }
                }
            }
        }

        /// <summary>
        /// None when no side panel is open.
        /// </summary>
        public LinkPanelType CurrentLinkPanelType => _currentLinkPanel?.PanelType ?? LinkPanelType.None;

        public bool LinkPanelVisible => CurrentLinkPanel != null;

        public bool HaveDocument => _linkerDocument != null;
        /// <summary>
        /// CanUpdate receives null when no document is open.
        /// </summary>
        public bool HaveDocumentUpdate => DocumentCapabilities.CanUpdate(_linkerDocument);
        public bool HaveInternet
        {
            get { return _bHaveInternet; }
            set { this.SetAndNotify(ref _bHaveInternet, value); }
        }

        public bool LinkCheckEnabled
        {
            // The four toggles below share one pattern. The getter is false without view
            // capability. The setter is ignored without it, writes only a changed value, and
            // restarts services with _syncActivated so the new setting takes effect.
            get => DocumentCapabilities.CanView(LinkerDocument) && _linkerDocument.LinkCheckManager.LinkCheckNewEnabled;

            set
            {
                if (!DocumentCapabilities.CanView(LinkerDocument))
                {
                    return;
                }

                if (_linkerDocument.LinkCheckManager.LinkCheckNewEnabled != value)
                {
                    _linkerDocument.LinkCheckManager.LinkCheckNewEnabled = value;
                    _linkerDocument.StartServices(_syncActivated);
                    RaisePropertyChanged(nameof(LinkCheckEnabled));
                }
            }
        }

        public bool LinkBackgroundCheckEnabled
        {
            get => DocumentCapabilities.CanView(LinkerDocument) && _linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled;

            set
            {
                if (!DocumentCapabilities.CanView(LinkerDocument))
                {
                    return;
                }

                if (_linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled != value)
                {
                    _linkerDocument.LinkCheckManager.LinkCheckBackgroundEnabled = value;
                    _linkerDocument.StartServices(_syncActivated);
                    RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
                }
            }
        }

        public bool IconDownloadEnabled
        {
            get => DocumentCapabilities.CanView(LinkerDocument) && _linkerDocument.LinkCheckManager.IconDownloadEnabled;

            set
            {
                if (!DocumentCapabilities.CanView(LinkerDocument))
                {
                    return;
                }

                if (_linkerDocument.LinkCheckManager.IconDownloadEnabled != value)
                {
                    _linkerDocument.LinkCheckManager.IconDownloadEnabled = value;
                    _linkerDocument.StartServices(_syncActivated);
                    RaisePropertyChanged(nameof(IconDownloadEnabled));
                }
            }
        }

        public bool SynchronizationEnabled
        {
            get => DocumentCapabilities.CanView(LinkerDocument) && _linkerDocument.LinkSyncManager.SynchronizationEnabled;

            set
            {
                if (!DocumentCapabilities.CanView(LinkerDocument))
                {
                    return;
                }

                if (_linkerDocument.LinkSyncManager.SynchronizationEnabled != value)
                {
                    _linkerDocument.LinkSyncManager.SynchronizationEnabled = value;
                    _linkerDocument.StartServices(_syncActivated);
                    RaisePropertyChanged(nameof(SynchronizationEnabled));
                }
            }
        }

        /// <summary>
        /// The count is padded to two digits: 3 trackers give "Tasks - 03" and 12 give "Tasks -
        /// 12". With none the label is just "Tasks".
        /// </summary>
        public string TaskCountLabel
        {
            get
            {
                if (_trackerCollection.Trackers.Count > 0)
                {
                    return $"Tasks - {_trackerCollection.Trackers.Count:00}";
                }
                return "Tasks";
            }
        }

        /// <summary>
        /// Null without a document. The view and selection counts below are null whenever the
        /// centre panel is not a link list.
        /// </summary>
        public int? LinkCountTotal => _linkerDocument?.LinkCount; 
        public int? LinkCountView => LinkContainer?.LinkCount;
        public int? LinkCountSelection => LinkContainer?.SelectionCount;

        public IPopupPanel CurrentPopupPanel
        {
            get => _currantPopupPanel;

            set
            {
                // Computed before the assignment: true when switching from no panel to a panel or
                // back. Tasks to QuickAdd leaves visibility and height unchanged, so only the type
                // and name bindings are raised in that case.
                bool bShowAbove = value == null || _currantPopupPanel == null;
                if (this.SetAndNotifyDispose(ref _currantPopupPanel, value))
                {
                    RaisePropertyChanged(nameof(CurrentQuickPanelType));
                    RaisePropertyChanged(nameof(CurrentQuickPanelName));

                    if (bShowAbove)
                    {
                        RaisePropertyChanged(nameof(QuickPanelVisible));
                        RaisePropertyChanged(nameof(QuickPanelHeight));
                    }

                    RaisePropertyChanged(nameof(QuickPanelTasksVisible));
                    RaisePropertyChanged(nameof(QuickPanelQuickAddVisible));
                }
            }
        }

        /// <summary>
        /// Example: user QuickAdd with auto Tasks gives Tasks; when auto returns to None, QuickAdd
        /// shows again.
        /// </summary>
        public QuickPanelType CurrentQuickPanelType => _autoQuickPanelType != QuickPanelType.None ? _autoQuickPanelType : _userQuickPanelType;
        public QuickPanelType UserQuickPanelType
        {
            get => _userQuickPanelType;

            set
            {
                // Setting the value that is already selected toggles it off. With the user type
                // Tasks, setting Tasks again makes it None.
                if (_userQuickPanelType == value)
                {
                    value = QuickPanelType.None;
                }

                if (value != _userQuickPanelType)
                {
                    // The previous effective type is captured before the field changes.
                    // QuickPanel_Update then rebuilds the popup only if the effective type
                    // actually changed, which it does not while an auto type is overriding.
                    QuickPanelType previousPanelType = CurrentQuickPanelType;
                    _userQuickPanelType = value;

                    QuickPanel_Update(previousPanelType);
                }
            }
        }

        public QuickPanelType AutoQuickPanelType
        {
            get => _autoQuickPanelType;

            set
            {
                // The timer assigns this on every tick. The equality check makes most ticks a
                // no-op.
                if (value != _autoQuickPanelType)
                {
                    QuickPanelType previousPanelType = CurrentQuickPanelType;
                    _autoQuickPanelType = value;

                    QuickPanel_Update(previousPanelType);
                }
            }
        }

        public string CurrentQuickPanelName
        {
            get
            {
                switch (CurrentQuickPanelType)
                {
                    case QuickPanelType.QuickAdd: return "Quickly Add Links";
                    case QuickPanelType.Tasks: return "Tasks and Messages";
                    default: return string.Empty;
                }
            }
        }

        public bool QuickPanelVisible => CurrentQuickPanelType != QuickPanelType.None;

        public bool QuickPanelTasksVisible
        {
            get => CurrentQuickPanelType == QuickPanelType.Tasks;
            // The assigned value is ignored; each set requests Tasks. Because of the toggle in
            // UserQuickPanelType, setting it while Tasks is already the user's choice closes the
            // panel.
            set => UserQuickPanelType = QuickPanelType.Tasks;
        }

        public bool QuickPanelQuickAddVisible
        {
            get => CurrentQuickPanelType == QuickPanelType.QuickAdd;
            set
            {
                // QuickAdd can only be requested while the document is updatable; otherwise the
                // set is silently ignored.
                if (DocumentCapabilities.CanUpdate(LinkerDocument))
                {
                    UserQuickPanelType = QuickPanelType.QuickAdd;
                }
            }
        }

        public int CurrentCommandTab
        {
            get => _intCurrentCommandTab;
            
            set => this.SetAndNotify(ref _intCurrentCommandTab, value);
        }

        public GridLength SourcePanelWidth
        {
            get => _intSourcePanelWidth;
            
            set
            {
                // Minimum width is 200: a request of 150 is stored as 200.
                if (value.Value < 200) { value = new GridLength(200); }
                this.SetAndNotify(ref _intSourcePanelWidth, value);
            }
        }

        public GridLength LinkPanelWidth
        {
            // Two widths are remembered, one for large and one for small panels, so switching
            // panel kinds restores each one's last width. The getter returns Auto when no side
            // panel is open.
            get
            {
                if (CurrentLinkPanel == null)
                {
                    return GridLength.Auto;
                }
                return CurrentLinkPanel.IsLarge ? _intLinkPanelWidthLarge : _intLinkPanelWidthSmall;
            }
            set
            {
                // Without a side panel there is no width to keep, so the set is ignored. Otherwise
                // widths below 275 are raised to 275.
                if (CurrentLinkPanel == null)
                {
                    return;
                }

                if (value.Value < 275) { value = new GridLength(275); }
                if (CurrentLinkPanel.IsLarge)
                {
                    this.SetAndNotify(ref _intLinkPanelWidthLarge, value);
                }
                else
                {
                    this.SetAndNotify(ref _intLinkPanelWidthSmall, value);
                }
            }
        }

        public GridLength QuickPanelHeight
        {
            get
            {
                // Auto when no quick panel is open. The setter ignores changes in that state and
                // raises anything below 120 to 120.
                if (CurrentQuickPanelType == QuickPanelType.None)
                {
                    return GridLength.Auto;
                }
                return _intQuickPanelHeight;
            }
            set
            {
                if (CurrentQuickPanelType == QuickPanelType.None)
                {
                    return;
                }

                if (value.Value < 120) { value = new GridLength(120); }
                this.SetAndNotify(ref _intQuickPanelHeight, value);
            }
        }

        public bool SyncActivated
        {
            get => _syncActivated;

            // Only SettingsMainLoad sets this.
            private set => this.SetAndNotifyDispose(ref _syncActivated, value);
        }

        public string SyncBucket
        {
            get => _syncBucket;
            set => this.SetAndNotifyDispose(ref _syncBucket, value);
        }

        public ManagerState? SyncState
        {
            get => _syncState;

            set
            {
                // IsSyncing depends only on this value, so it is raised whenever the state
                // changes.
                if (this.SetAndNotifyDispose(ref _syncState, value))
                {
                    RaisePropertyChanged(nameof(IsSyncing));
                }
            }
        }

        /// <summary>
        /// True only for SyncCleanup or SyncPending. A null state, with no document or no sync
        /// manager, gives false.
        /// </summary>
        public bool IsSyncing => _syncState.HasValue ? (_syncState == ManagerState.SyncCleanup || _syncState == ManagerState.SyncPending) : false;
        public ThreadActivityCollection ThreadActivity => _threadActivity;
        #endregion

        #region Methods

        /// <summary>
        /// Replaces the centre panel directly with a new start page or link list and does not check
        /// whether a document is open.
        /// </summary>
        public void StartMode(bool startPage)
        {
            if (startPage)
            {
                CenterPanel = new CenterStartPageModel(AreaZone);
            }
            else
            {
                CenterPanel = new CenterLinkListModel(AreaZone);
            }
        }

        /// <summary>
        /// Returns true unconditionally, so this model never blocks closing.
        /// </summary>
        public bool ConfirmClose()
        {
            return true;
        }

        #endregion

        #region Non-Public Methods

        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            if (_bUpdateMode)
            {
                // The flag is cleared before the work, so a flag raised again during StartServices
                // or the message update is kept for the next tick.
                _bUpdateMode = false;

                if (_linkerDocument != null)
                {
                    _linkerDocument.ApplicationMode = AppLicenses.ApplicationMode;
                    LinkerDocument.StartServices(_syncActivated);
                }

                this.RaisePropertyChanged("HaveDocumentUpdate");
                Document_UpdateMessage();

                CommandManager.InvalidateRequerySuggested();
            }

            if (_linkerDocumentLZ == null)
            {
                // Retried on every tick until the resource service supplies a landing zone.
                var resources = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                LinkerDocumentLZ = resources.LandingZone;
            }

            // Pending refreshes are applied before the bucket name and sync state are read. With
            // no current bucket the label shows "[None]".
            _refreshManager.Pump();
            SyncBucket = LinkerDocument?.LinkSyncManager?.BucketCurrent == null ? "[None]" : LinkerDocument.LinkSyncManager.BucketCurrent.Name;
            SyncState = LinkerDocument?.LinkSyncManager?.State;
            _threadActivity.RefreshStatus();

            // The tracker collection applies its own age limits. TaskCountLabel is raised only
            // when PurgeOldTasks reports that something was removed.
            _trackerCollection.PurgeOldMessages(2000);
            if (_trackerCollection.PurgeOldTasks(1000))
            {
                RaisePropertyChanged(nameof(TaskCountLabel));
            }

            // The Tasks panel is opened or closed automatically from ShowNotifications, over any
            // user choice.
            AutoQuickPanelType = _trackerCollection.ShowNotifications ? QuickPanelType.Tasks : QuickPanelType.None;
        }

        private void Processor_TaskStarting(WelmeLio.Core.Architecture.Background sender, TaskEventEventArgs args)
        {
            Action<TaskEventEventArgs> action = Processor_TaskStartingSync;
            // The tracker list change and the property change are posted to the application
            // dispatcher instead of running on the processor's calling thread.
            Application.Current.Dispatcher.BeginInvoke(action, args);
        }

        private void Processor_TaskStartingSync(TaskEventEventArgs args)
        {
            _trackerCollection.Trackers.Add(new TrackerModel(args.Tracker));
            RaisePropertyChanged(nameof(TaskCountLabel));
        }

        private void Processor_TaskComplete(WelmeLio.Core.Architecture.Background sender, TaskEventEventArgs args)
        {
            // Failed trackers are ignored. A result can implement several of the interfaces below,
            // and each matching branch runs in turn.
            if (args.Tracker.IsSucessful())
            {
                IRefreshResultLink refreshView = args.Tracker.Result as IRefreshResultLink;
                if (refreshView != null)
                {
                    _refreshManager.MarkForRefresh(null, refreshView.Elements, refreshView.LinkUrls);
                    // The display elements are mapped to sync entities by the current source type,
                    // so the sync manager learns what changed. The refresh covers the specific
                    // link URLs.
                    _linkerDocument.LinkSyncManager.UpdateSyncEntities(refreshView.Elements.ToSyncEntity(_sourceSelector.SourceType));
                }

                IRefreshResult refreshResult = args.Tracker.Result as IRefreshResult;
                if (refreshResult != null)
                {
                    _refreshManager.MarkForRefresh(null, refreshResult.Elements, null);

                    _linkerDocument.LinkSyncManager.UpdateSyncEntities(refreshResult.Elements.ToSyncEntity(_sourceSelector.SourceType));

                    // A result that touched link check data wakes the link check service so it
                    // picks up the new work.
                    if (refreshResult.Elements.HasFlag(DisplayElements.LinkCheck))
                    {
                        _linkerDocument.LinkCheckManager.WakeService();
                    }
                }

                IMessageResult messageResult = args.Tracker.Result as IMessageResult;
                if (messageResult != null)
                {
                    if (!string.IsNullOrEmpty(messageResult.Message))
                    {
                        // Empty messages are skipped. Non-empty ones are added on the dispatcher,
                        // which can open the Tasks panel at once.
                        Action<MessageModel> action = SyncAddMessageComplete;
                        Application.Current.Dispatcher.BeginInvoke(action, new MessageModel(messageResult.Message));
                    }
                }

                // A result that changed the number of links triggers a fresh asynchronous count.
                if (args.Tracker.Result is IRefreshResultCount)
                {
                    StartFetchTotalLinkCount();
                }
            }
        }

        private void LZProcessor_TaskStarting(WelmeLio.Core.Architecture.Background sender, TaskEventEventArgs args)
        {
            Action<TaskEventEventArgs> action = LZProcessor_TaskStartingSync;
            Application.Current.Dispatcher.BeginInvoke(action, args);
        }

        private void LZProcessor_TaskStartingSync(TaskEventEventArgs args)
        {
            _trackerCollection.Trackers.Add(new TrackerModel(args.Tracker));
            RaisePropertyChanged(nameof(TaskCountLabel));
        }

        /// <summary>
        /// Landing-zone results only produce messages; no refresh or sync update is made for them.
        /// </summary>
        private void LZProcessor_TaskComplete(WelmeLio.Core.Architecture.Background sender, TaskEventEventArgs args)
        {
            if (args.Tracker.IsSucessful())
            {
                IMessageResult messageResult = args.Tracker.Result as IMessageResult;
                if (messageResult != null)
                {
                    if (!string.IsNullOrEmpty(messageResult.Message))
                    {
                        Action<MessageModel> action = SyncAddMessageComplete;
                        Application.Current.Dispatcher.BeginInvoke(action, new MessageModel(messageResult.Message));
                    }
                }
            }
        }

        private void SyncAddMessageComplete(MessageModel messageModel)
        {
            _trackerCollection.Messages.Add(messageModel);
            // Re-evaluated immediately rather than on the next tick, so a new message shows the
            // Tasks panel without delay.
            AutoQuickPanelType = _trackerCollection.ShowNotifications ? QuickPanelType.Tasks : QuickPanelType.None;
        }

        private void LinkSyncManager_EntitiesSynced(object sender, SyncEntitiesEventArgs args)
        {
            Action<SyncEntity> action = SyncEntitiesSynced;
            // Only the entity flags are passed to the dispatcher; the handling in
            // SyncEntitiesSynced runs there.
            Application.Current.Dispatcher.BeginInvoke(action, args.Entities);
        }

        private void SyncEntitiesSynced(SyncEntity syncEntity)
        {
            DisplayElements refreshElements = syncEntity.ToDisplayElements();
            // A bitmask test: the count is refetched only if the Count bit is set, while every
            // synced entity is mapped to display elements for refresh.
            if ((syncEntity & SyncEntity.Count) == SyncEntity.Count)
            {
                StartFetchTotalLinkCount();
            }

            _refreshManager.MarkForRefresh(null, refreshElements, null);
            CommandManager.InvalidateRequerySuggested();
        }

        private void _linkerDocument_FilerChanged(object sender, EventArgs e)
        {
            SelectedLinks_AutoFile(true);
        }

        private void _trafficMonitorService_StatusChanged(object sender, EventArgs e)
        {
            Action action = SyncTrafficMonitorStatusChanged;
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        private void SyncTrafficMonitorStatusChanged()
        {
            // HaveInternet is true only for the Connected status. Commands are requeried because
            // link check and icon fetch depend on it.
            HaveInternet = (_trafficMonitorService.Status == InternetStatus.Connected) ? true : false;
            CommandManager.InvalidateRequerySuggested();
        }

        private void StartFetchTotalLinkCount()
        {
            // Guards against a count result or link update that arrives after the document has
            // closed.
            if (!HaveDocument) { return; }
            _linkerDocument.StartFetchLinkCount();
        }

        private void _linkerDocument_LinkCountChanged(object sender, EventArgs e)
        {
            Action action = SyncDocumentLinkCountChange;
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        private void SyncDocumentLinkCountChange()
        {
            RaisePropertyChanged(nameof(LinkCountTotal));
            // Setting the dirty flag makes the next tick re-check DocumentCapabilities and the
            // document message, which depend on the link count per the limit message in
            // Document_UpdateMessage.
            _bUpdateMode = true;

            AppEnvironment.StartMemoryCleanup();
        }

        internal void Document_New(string strFileName)
        {
            try
            {
                // An existing file at the chosen path is deleted first, so the document is created
                // from nothing. The save dialog has already asked before overwriting.
                if (File.Exists(strFileName))
                {
                    File.Delete(strFileName);
                }

                LinkerDocument linkerDocument = DocumentMacros.CreateDocument(strFileName);
                if (linkerDocument != null)
                {
                    // New documents receive the defaults stored under the "Defaults" user settings
                    // path. Any previous document is closed by the LinkerDocument setter.
                    DocumentMacros.InitialiseDefaultSettings(linkerDocument, AppFacilities.UserSettings.AddPath("Defaults"));

                    LinkerDocument = linkerDocument;
                    _strFileName = strFileName;

                    // The path is saved immediately. The open and new dialogs later derive their
                    // initial directory from it.
                    AppFacilities.UserSettings["Application/LastFileOpened"] = _strFileName;
                    AppFacilities.SaveSettings();

                    // MRULoad makes sure the list exists before the entry is added. Raising
                    // MRUFiles updates any bound menus.
                    MRULoad();
                    _mruFiles.AddEntry(_strFileName);
                    RaisePropertyChanged(nameof(MRUFiles));

                    SettingsFileLoad();
                    Document_UpdateTitle();
                }
            }
            catch (Exception ex)
            {
                // On failure any partly set document is closed and the full exception is logged.
                // The user is shown the message from GetInnerException through the application
                // mediator.
                Document_Close();
                AppLog.Output.WriteError($"Creating '{strFileName}'.", ex);

                ex = ex.GetInnerException();

                var errorMessage = new MsgShowMessage()
                {
                    Name = "Garridor WebLynx Error",
                    Message = "The following error occurred whilst creating the document:\n\n" + ex.Message
                };

                ((ZoneBase) ZoneApplication.Current).Mediator.SendOne(this, errorMessage);
            }
        }

        internal void Document_Open(string strFileName)
        {
            try
            {
                // The current document is closed first. If OpenDocument returns null, nothing is
                // open afterwards and the title reads "No document".
                Document_Close();

                LinkerDocument linkerDocument = DocumentMacros.OpenDocument(strFileName);
                if (linkerDocument != null)
                {
                    LinkerDocument = linkerDocument;
                    _strFileName = strFileName;

                    AppFacilities.UserSettings["Application/LastFileOpened"] = _strFileName;
                    AppFacilities.SaveSettings();

                    MRULoad();
                    _mruFiles.AddEntry(_strFileName);
                    RaisePropertyChanged(nameof(MRUFiles));

                    SettingsFileLoad();
                    Document_UpdateTitle();
                }
            }
            catch (Exception ex)
            {
                Document_Close();
                AppLog.Output.WriteError($"Opening '{strFileName}'.", ex);

                ex = ex.GetInnerException();

                var errorMessage = new MsgShowMessage()
                {
                    Name = "Garridor WebLynx Error",
                    Message = "The following error occurred whilst loading the document:\n\n" + ex.Message
                };

                ((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, errorMessage);
            }
        }

        /// <summary>
        /// Opens a document object that was built elsewhere; the file name is taken from it.
        /// </summary>
        internal void Document_Open(LinkerDocument linkerDocument)
        {
            try
            {
                Document_Close();
                if (linkerDocument != null)
                {
                    LinkerDocument = linkerDocument;
                    _strFileName = linkerDocument.FileName;

                    AppFacilities.UserSettings["Application/LastFileOpened"] = _strFileName;
                    AppFacilities.SaveSettings();

                    MRULoad();
                    _mruFiles.AddEntry(_strFileName);
                    RaisePropertyChanged(nameof(MRUFiles));

                    SettingsFileLoad();
                    Document_UpdateTitle();
                }
            }
            catch (Exception ex)
            {
                Document_Close();
                // The null-conditional keeps logging working when the document passed in was null.
                AppLog.Output.WriteError($"Opening '{linkerDocument?.FileName}'.", ex);

                ex = ex.GetInnerException();

                var errorMessage = new MsgShowMessage()
                {
                    Name = "Garridor WebLynx Error",
                    Message = "The following error occurred whilst loading the document:\n\n" + ex.Message
                };

                ((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, errorMessage);
            }
        }

        internal void Document_Close()
        {
            try
            {
                // Errors are logged and rethrown, so the title update and command requery below
                // run only when closing succeeds.
                SettingsFileSave();

                LinkerDocument = null;
                _strFileName = null;
            }
            catch (Exception ex)
            {
                AppLog.Output.WriteError("Closing", ex);
                throw;
            }

            Document_UpdateTitle();
            CommandManager.InvalidateRequerySuggested();
        }

        private void Document_UpdateTitle()
        {
            // Only the file name without folder or extension is shown: "C:\Docs\Work.linker"
            // passes "Work".
            InstanceTitle = TitleHelper.MakeApplicationTitle("Garridor WebLynx", string.IsNullOrEmpty(_strFileName) ? "No document" : Path.GetFileNameWithoutExtension(_strFileName), false);
        }

        private void Document_UpdateMessage()
        {
            // Checks run in order: read-only first, then cannot-save. An empty message is sent
            // otherwise, and when there is no document.
            if (HaveDocument)
            {
                if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                {
                    DocumentFileMacros.Document_ShowMessage(ViewManager, this, string.Format("WebLynx LITE cannot exceed {0} links. The Document has been set to READ ONLY.\nGet Garridor WebLynx PRO for full usage.", 500));
                    return;
                }

                if (!DocumentCapabilities.CanSave(LinkerDocument))
                {
                    DocumentFileMacros.Document_ShowMessage(ViewManager, this, string.Format("WebLynx LITE cannot exceed {0} links. If the document is closed containing more than {1} links, the changes won't be saved.\nGet Garridor WebLynx PRO for full usage.", 500, 500));
                    return;
                }
            }

            DocumentFileMacros.Document_ShowMessage(ViewManager, this, string.Empty);
        }

        private void SelectedLinks_Check(bool bAll, bool bOverwrite)
        {
            if (LinkContainer == null) { return; }

            // All links or only the selected ones, depending on bAll. Only their URLs are sent to
            // the link check manager, with bOverwrite passed through.
            IEnumerable<LinkView> linkViews = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();
            LinkerDocument.LinkCheckManager.CheckPages(linkViews.Select(l => l.URL), true, bOverwrite);
        }

        private void SelectedLinks_FetchIcons(bool bAll)
        {
            if (LinkContainer == null) { return; }

            IEnumerable<LinkView> linkViews = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();
            // Same selection rule as SelectedLinks_Check, but only the icon paths are passed for
            // download.
            LinkerDocument.LinkCheckManager.DownloadIcons(linkViews.Select(l => l.IconPath), true);
        }

        private void SelectedLinks_AutoFile(bool bAll)
        {
            if (LinkContainer == null) { return; }

            // The executor works from the user subdirectory "Auto Filer". The chosen links are
            // copied into a list of LinkURL before the asynchronous run starts, so later selection
            // changes do not affect it.
            FilerExecutor autoFilerExecutor = AutoFilerHelper.CreateAutoFilerExecutor(LinkerDocument, AppEnvironment.MakeUserSubDirectory("Auto Filer"));
            IEnumerable<LinkView> linkViews = bAll ? LinkContainer.GetAllLinks() : LinkContainer.GetSelectedLinks();

            LinkerDocument.AsyncUpdate.StartAutoFileLinks(autoFilerExecutor, linkViews.Select(l => new LinkURL(l)).ToList(), true, AsyncAutoFileComplete);
        }

        private void Links_Refresh(ILinkID[] linkUrls, bool bEdited)
        {
            if (LinkContainer == null) { return; }

            // Example: an edited link that is selected gets Count, LinkSave, LinkCheck, URL,
            // DescriptiveTitle, LinkNotes and Favourite. An opened but unedited visible link gets
            // only LinkChanged. Any other view state gets just the edit flags, or None.
            DisplayElements refreshElements = DisplayElements.None;
            LinkViewState viewState = LinkContainer.GetLinkViewState(linkUrls);

            if (bEdited)
            {
                refreshElements |= DisplayElements.Count;
                refreshElements |= DisplayElements.LinkSave;
                refreshElements |= DisplayElements.LinkCheck;
            }

            switch (viewState)
            {
                case LinkViewState.Selected:
                    refreshElements |= DisplayElements.URL;
                    refreshElements |= DisplayElements.DescriptiveTitle;
                    if (bEdited)
                    {
                        refreshElements |= DisplayElements.LinkNotes | DisplayElements.Favourite;
                    }

                    break;
                case LinkViewState.Visible:
                    refreshElements |= DisplayElements.LinkChanged;
                    break;
            }

            _refreshManager.MarkForRefresh(null, refreshElements, linkUrls);
        }

        private void QuickPanel_Update(QuickPanelType previousPanelType)
        {
            QuickPanelType panelType = CurrentQuickPanelType;

            // A new popup model is built only when the effective type changed. The default case,
            // None, clears the popup.
            if (panelType != previousPanelType)
            {
                switch (panelType)
                {
                    case QuickPanelType.QuickAdd:
                        CurrentPopupPanel = new PanelQuickAddModel(AreaZone);
                        break;
                    case QuickPanelType.Tasks:
                        CurrentPopupPanel = new PanelTasksModel(AreaZone, _trackerCollection);
                        break;
                    default:
                        CurrentPopupPanel = null;
                        break;
                }
            }
        }

        private void SettingsFileLoad()
        {
        }

        private void SettingsFileSave()
        {
        }

        private void SettingsMainLoad()
        {
            // Defaults are 200, 275, 450 and 150. They are written to the fields directly,
            // bypassing the setter clamps, so a stored value below a minimum stays until the next
            // set.
            _intSourcePanelWidth = new GridLength(ViewSettings.GetValue("SourcePanelWidth", 200));
            _intLinkPanelWidthSmall = new GridLength(ViewSettings.GetValue("LinkPanelWidthSmall", 275));
            _intLinkPanelWidthLarge = new GridLength(ViewSettings.GetValue("LinkPanelWidthLarge", 450));
            _intQuickPanelHeight = new GridLength(ViewSettings.GetValue("QuickPanelHeight", 150));

            SyncActivated = AppFacilities.UserSettings.GetValue("Sync/Activated", true);
        }

        private void SettingsMainSave()
        {
            // Values are cast to int, dropping fractions (312.6 becomes 312). SyncActivated is not
            // written back here.
            ViewSettings["SourcePanelWidth"] = (int)_intSourcePanelWidth.Value;
            ViewSettings["LinkPanelWidthSmall"] = (int)_intLinkPanelWidthSmall.Value;
            ViewSettings["LinkPanelWidthLarge"] = (int)_intLinkPanelWidthLarge.Value;
            ViewSettings["QuickPanelHeight"] = (int)_intQuickPanelHeight.Value;
        }

        private void MRULoad()
        {
            if (_mruFiles == null)
            {
                var resources = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                _mruFiles = resources.MRUFiles;
            }
        }

        private void MRUClean()
        {
            if (_mruFiles != null)
            {
                _mruFiles.Clean();
            }
        }

        #region Command Handlers

        private void ActionNew(object objParam)
        {
            // The parameter defaults to "normal" and is lowercased. "normal" shows a save dialog,
            // "quickstart" delegates to the quick start macro, and any other value does nothing.
            string normalParam = objParam.GetParameter("normal").ToLower();
            switch (normalParam)
            {
                case "normal":
                    var newDocumentMessage = new MsgShowSaveFile()
                    {
                        Title = "New Linker File",
                        Filter = "WebLynx Documents (*.linker)|*.linker|All Files (*.*)|*.*",
                        InitialDirectory = FilePathCheck.ValidDirectory(AppFacilities.UserSettings.GetValue("Application/LastFileOpened", string.Empty), Environment.GetFolderPath(Environment.SpecialFolder.Personal)),
                        OverwritePrompt = true
                    };
                    // SendOne must report the message as handled and the dialog must return
                    // Proceed; cancelling leaves the current document untouched.
                    if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, newDocumentMessage) && newDocumentMessage.Proceed)
                    {
                        DocumentFileMacros.Document_NewFile(ViewManager, newDocumentMessage.FileName);
                    }
                    break;

                case "quickstart":
                    DocumentFileMacros.Document_QuickStartFile(ViewManager);
                    break;
            }
        }

        private void ActionOpen(object objParam)
        {
            // The parameter may already name a file. If it does not exist, including the empty
            // default, the open dialog is shown with the last opened file's folder or Documents as
            // the start.
            string strFileName = objParam.GetParameter(string.Empty);
            if (!File.Exists(strFileName))
            {
                var openDocumentMessage = new MsgShowOpenFile()
                {
                    Title = "Open Linker File",
                    Filter = "WebLynx Documents (*.linker)|*.linker|All Files (*.*)|*.*",
                    InitialDirectory = FilePathCheck.ValidDirectory(AppFacilities.UserSettings.GetValue("Application/LastFileOpened", string.Empty), Environment.GetFolderPath(Environment.SpecialFolder.Personal)),
                    ValidateNames = false
                };
                if (((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, openDocumentMessage) && openDocumentMessage.Proceed)
                {
                    strFileName = openDocumentMessage.FileName;
                }
            }

            // A cancelled dialog leaves the name non-existent, so nothing is opened.
            if (File.Exists(strFileName))
            {
                DocumentFileMacros.Document_OpenFile(ViewManager, strFileName);
            }
        }

        private void ActionClose(object objParam)
        {
            Document_Close();
        }

        private bool CanClose(object objParam)
        {
            return HaveDocument;
        }

        private void ActionCheckLinks(object objParam)
        {
            // "select" (the default), "select-over", "all" and "all-over" map to (all, overwrite)
            // pairs; unknown values do nothing.
            switch (objParam.GetParameter("select"))
            {
                case "select":
                    SelectedLinks_Check(false, false);
                    break;

                case "select-over":
                    SelectedLinks_Check(false, true);
                    break;

                case "all":
                    SelectedLinks_Check(true, false);
                    break;

                case "all-over":
                    SelectedLinks_Check(true, true);
                    break;
            }
        }

        private bool CanCheckLinks(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            if (LinkContainer == null) { return false; }

            // Every mode needs an updatable document, a link list, an internet connection and at
            // least one selected link, including the "all" modes.
            return _bHaveInternet ? LinkContainer.SelectionCount > 0 : false;
        }

        private void ActionFetchIcons(object objParam)
        {
            switch (objParam.GetParameter("select"))
            {
                case "select":
                    SelectedLinks_FetchIcons(false);
                    break;

                case "all":
                    SelectedLinks_FetchIcons(true);
                    break;
            }
        }

        private bool CanFetchIcons(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            if (LinkContainer == null) { return false; }

            return _bHaveInternet ? LinkContainer.SelectionCount > 0 : false;
        }

        private void ActionAutoFileLinks(object objParam)
        {
            // The default here is "all", unlike the check and icon commands whose default is
            // "select".
            switch (objParam.GetParameter("all"))
            {
                case "select":
                    SelectedLinks_AutoFile(false);
                    break;

                case "all":
                    SelectedLinks_AutoFile(true);
                    break;
            }
        }

        private bool CanAutoFileLinks(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            if (LinkContainer == null) { return false; }

            // No internet check, unlike checking and icon fetching.
            return LinkContainer.SelectionCount > 0;
        }

        private void ActionStartSync(object objParam)
        {
            // An active sync requests a sync of all entities. Otherwise the online bucket dialog
            // is shown so the user can sign in or choose a bucket.
            if (LinkerDocument.LinkSyncManager.IsActive())
            {
                LinkerDocument?.LinkSyncManager?.UpdateSyncEntities(SyncEntity.All);
            }
            else
            {
                ActionShowOnline(objParam);
            }
        }

        private bool CanStartSync(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            if (LinkerDocument?.LinkSyncManager == null) { return false; }

            // Enabled when sync is already active or when the manager reports that it needs user
            // interaction.
            return LinkerDocument.LinkSyncManager.IsActive() || LinkerDocument.LinkSyncManager.NeedInteraction();
        }

        private void ActionShowSourcePanel(object objParam)
        {
            // Only a SourcePage parameter navigates; other values are ignored.
            if (objParam is SourcePage) { _sourceSelector.NavigatedLocation = (SourcePage)objParam; }
        }

        private bool CanShowSourcePanel(object objParam)
        {
            if (!HaveDocument) { return false; }
            return true;
        }

        private void ActionShowUtilityPanel(object objParam)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument)) { return; }
            // The parameter is converted to a panel type with None as the fallback. Assigning
            // UserQuickPanelType toggles, so repeating the same command closes the panel.
            QuickPanelType quickPanelType = objParam.GetParameter(QuickPanelType.None);
            switch (quickPanelType)
            {
                case QuickPanelType.QuickAdd:
                    if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return; }
                    break;
            }

            UserQuickPanelType = quickPanelType;
        }

        private bool CanActionShowUtilityPanel(object objParam)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument)) { return false; }
            QuickPanelType quickPanelType = objParam.GetParameter(QuickPanelType.None);
            switch (quickPanelType)
            {
                case QuickPanelType.QuickAdd:
                    return DocumentCapabilities.CanUpdate(LinkerDocument);
            }

            return true;
        }

        private void ActionShowLinkPanel(object objParam)
        {
            ILinkPanel panel = null;
            // A parameter that is not a LinkPanelType, or an unlisted type, leaves the panel null,
            // which closes the side panel.
            if (objParam is LinkPanelType)
            {
                switch ((LinkPanelType)objParam)
                {
                    case LinkPanelType.Link:
                        panel = new LinkViewModel(AreaZone);
                        break;
                    case LinkPanelType.Tags:
                        panel = new LinkTagsModel(AreaZone);
                        break;
                    case LinkPanelType.Notes:
                        panel = new LinkNotesModel(AreaZone);
                        break;
                    case LinkPanelType.AutoFile:
                        panel = new SharedAutoFileModel(AreaZone);
                        break;
                    case LinkPanelType.Construct:
                        panel = new SharedLZLinkListModel(AreaZone);
                        break;
                    case LinkPanelType.Page:
                        panel = new LinkBrowseModel(AreaZone);
                        break;
                    case LinkPanelType.Content:
                        panel = new LinkContentModel(AreaZone);
                        break;
                }
            }

            CurrentLinkPanel = panel;
        }

        private bool CanShowLinkPanel(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionAddTagShowLinkPanel(object objParam)
        {
            // Any panel that is not a tag container is replaced by the tags panel first, then the
            // parameter is forwarded to its add-tag command.
            if (!(CurrentLinkPanel is ITagContainer))
            {
                CurrentLinkPanel = new LinkTagsModel(AreaZone);
            }

            (CurrentLinkPanel as ITagContainer)?.CommandAddTag.Execute(objParam);
        }

        private bool CanAddTagShowLinkPanel(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionShowEditAutoFile(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return; }

            // An auto-file panel that is already open is kept rather than rebuilt.
            if (!(CurrentLinkPanel is SharedAutoFileModel))
            {
                CurrentLinkPanel = new SharedAutoFileModel(AreaZone);
            }
        }

        private bool CanShowEditAutoFile(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionShowExportExternal(object objParam)
        {
            if (!HaveDocument) { return; }

            // The export runs only if the dialog returns true. Its completion callback puts the
            // output on the clipboard through SyncExportComplete.
            var exportParams = new ExportParams(_linkerDocument, LinkContainer, string.Empty);
            if (ViewManager.ShowViewInline<WindowExportExternalModel>(this, re => { re.Parameters = exportParams; }) == true)
            {
                exportParams.StartExportUpdate(AsyncExportComplete);
            }
        }

        private bool CanShowExportExternal(object objParam)
        {
            if (!HaveDocument) { return false; }
            return true;
        }

        private void ActionShowImportExchange(object objParam)
        {
            // The dialog is given the list of open documents. After confirmation the chosen target
            // document is opened before the import starts.
            var importParams = new ImportParamsExchange(null, DocumentFileMacros.Document_ListOpen(ViewManager));
            if (ViewManager.ShowViewInline<WindowImportExchangeModel>(this, re => { re.Parameters = importParams; }) == true)
            {
                DocumentFileMacros.Document_OpenFile(ViewManager, importParams.TargetDocument);
                importParams.StartImportUpdate(null);
            }
        }

        private bool CanShowImportExchange(object objParam)
        {
            return DocumentCapabilities.CanUpdateOpen(LinkerDocument);
        }

        private void ActionShowImportExternal(object objParam)
        {
            string targetParam = objParam.GetParameter("current");
            switch (targetParam)
            {
                // "new" creates a document at the path chosen in the dialog, opens it and imports
                // into it. "current" imports into the open document under the selected source
                // folder.
                case "new":
                    var importParamsNew = new ImportParamsExternal();
                    if (ViewManager.ShowViewInline<WindowImportExternalModel>(this, re => { re.Parameters = importParamsNew; }) == true)
                    {
                        var linkerDocumentNew = DocumentMacros.CreateDocument(importParamsNew.NewDocumentPath);
                        DocumentFileMacros.Document_OpenFile(ViewManager, linkerDocumentNew);

                        importParamsNew.StartImportUpdate(linkerDocumentNew, null);
                    }
                    break;

                case "current":
                    if (!HaveDocument) { return; }

                    var importParamsCurrent = new ImportParamsExternal(_linkerDocument, _sourceSelector.SourceFolders.SelectionPath);
                    if (ViewManager.ShowViewInline<WindowImportExternalModel>(this, re => { re.Parameters = importParamsCurrent; }) == true)
                    {
                        importParamsCurrent.StartImportUpdate(_linkerDocument, null);
                    }
                    break;
            }
        }

        private bool CanShowImportExternal(object objParam)
        {
            string targetParam = objParam.GetParameter("current");
            switch (targetParam)
            {
                case "new":
                    return true;

                case "current":
                    return DocumentCapabilities.CanUpdate(LinkerDocument);
            }

            // Any other parameter value leaves the command disabled.
            return false;
        }

        private void ActionShowImportSite(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return; }

            // The site import targets the folder currently selected in the source panel.
            var importParams = new ImportParamsSite(_linkerDocument, _sourceSelector.SourceFolders.SelectionPath);
            if (ViewManager.ShowViewInline<WindowImportSiteModel>(this, re => { re.Parameters = importParams; }) == true)
            {
                importParams.StartImportUpdate(null);
            }
        }

        private bool CanShowImportSite(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionShowLogin(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return; }

            var identityService = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();

            // The dialog is prefilled with the sync endpoint of the document and the stored user
            // name and token.
            var onlineParams = new OnlineLoginParams(_linkerDocument);
            onlineParams.AuthenticationEndPoint = _linkerDocument.LinkSyncManager.RemoteUrl;
            onlineParams.UserName = identityService.UserName;
            onlineParams.Token = identityService.Token;

            // Only a confirmed dialog stores the new token. The sync service is then woken and the
            // document settings saved. The dialog hands back no tokens after a logout; they are
            // passed on as an empty set, which signs the user out, where null would change nothing.
            if (ViewManager.ShowViewInline<WindowOnlineLoginModel>(this, re => { re.Parameters = onlineParams; }) == true)
            {
                identityService.Token = onlineParams.Token ?? new Linker.Online.Model.Authentication.TokenSet();            
                _linkerDocument.LinkSyncManager.WakeService();
                _linkerDocument.SaveSettings();
            }
        }

        private bool CanShowLogin(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionShowOnline(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return; }

            var identityService = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();

            // Like the login dialog, but also carries the current bucket ID, which is written back
            // to the sync manager on confirmation.
            var onlineParams = new OnlineBucketParams(_linkerDocument);
            onlineParams.AuthenticationEndPoint = _linkerDocument.LinkSyncManager.RemoteUrl;
            onlineParams.UserName = identityService.UserName;
            onlineParams.Token = identityService.Token;
            onlineParams.BucketID = _linkerDocument.LinkSyncManager.BucketID;

            // As in ActionShowLogin, a confirmed dialog that hands back no tokens (after a logout, or
            // a failed refresh or bucket list) passes them on as an empty set, which signs the user out.
            if (ViewManager.ShowViewInline<WindowOnlineBucketModel>(this, re => { re.Parameters = onlineParams; }) == true)
            {
                identityService.Token = onlineParams.Token ?? new Linker.Online.Model.Authentication.TokenSet();            
                _linkerDocument.LinkSyncManager.BucketID = onlineParams.BucketID;
                _linkerDocument.LinkSyncManager.WakeService();
                _linkerDocument.SaveSettings();
            }
        }

        private bool CanShowOnline(object objParam)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument)) { return false; }
            return true;
        }

        private void ActionShowOptions(object objParam)
        {
            var OptionsParams = new OptionsParams(_linkerDocument, AppFacilities.AppSettings, AppFacilities.UserSettings);

            // Document settings are saved before the dialog opens so it sees current values.
            if (HaveDocument)
            {
                LinkerDocument.SaveSettings();
            }

            if (ViewManager.ShowViewInline<WindowOptionsModel>(this, re => { re.Parameters = OptionsParams; }) == true)
            {
                if (HaveDocument)
                {
                    // After confirmation the document reloads its settings and restarts services,
                    // and the three toggle bindings are refreshed.
                    LinkerDocument.LoadSettings();
                    LinkerDocument.StartServices(_syncActivated);

                    RaisePropertyChanged(nameof(LinkCheckEnabled));
                    RaisePropertyChanged(nameof(LinkBackgroundCheckEnabled));
                    RaisePropertyChanged(nameof(IconDownloadEnabled));
                }

                var linkerDocumentLZ = DocumentMacrosLZ.LandingZone;
                if (linkerDocumentLZ != null)
                {
                    // The landing zone gets the "LandingZone" settings and restarts with sync
                    // disabled. Browsers are then reset and every view in the zone is told to
                    // refresh them.
                    DocumentMacros.ApplySettings(linkerDocumentLZ, AppFacilities.UserSettings.GotoPath("LandingZone"));
                    linkerDocumentLZ.StartServices(false);
                }

                var resources = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                resources.ResetBrowsers();

                Zone.SendAllBubble(this, new MsgRefreshBrowsers());

                AppFacilities.SaveSettings();
            }
        }

        private bool CanShowOptions(object objParam)
        {
            return true;
        }

        private void ActionAbout(object objParam)
        {
            // The about, license, version and license-management dialogs are requested by bubbling
            // a message to the zone; this model does not show them itself.
            Zone.SendOneBubble(this, new MsgShowAbout());
        }

        private void ActionCheckLicense(object objParam)
        {
            Zone.SendOneBubble(this, new MsgShowCheckLicense(true));
        }

        private bool CanCheckLicense(object objParam)
        {
            // License checking is offered only when full licenses exist.
            return AppLicenses.Licenses.HaveFullLicenses();
        }

        private void ActionCheckVersion(object objParam)
        {
            Zone.SendOneBubble(this, new MsgShowCheckVersion());
        }

        private void ActionManageLicenses(object objParam)
        {
            Zone.SendOneBubble(this, new MsgShowManageLicenses());
        }
        #endregion

        #region Message Handlers

        private bool Handler_OpenLink(object sender, MsgOpenBrowserLinks openLink)
        {
            if (!HaveDocument) { return false; }
            var linkerDocument = LinkerDocument;

            var resourceService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
            BrowserEntry browser = null;
            StringBuilder strBuilder = new StringBuilder();
            List<ILinkID> linkIdsUpdated = new List<ILinkID>();

            // At most "Browser/MaxOpen" links open per request, 10 by default: of 25 links sent,
            // only the first 10 are handled.
            int maxOpen = AppFacilities.UserSettings.GetValue("Browser/MaxOpen", 10);

            if (!string.IsNullOrEmpty(openLink.BrowserIdentity))
            {
                browser = resourceService.FindBrowser(openLink.BrowserIdentity);
            }

            // The default browser is used when no identity is given or the named one is not found.
            if (browser == null)
            {
                browser = resourceService.DefaultBrowser;
            }

            foreach (var linkURL in openLink.LinkURLs.Take(maxOpen))
            {
                if (!string.IsNullOrEmpty(linkURL))
                {
                    // Only URLs that parse are recorded as clicked and refreshed; the rest are
                    // still opened.
                    var linkURLOpen = LinkURL.TryParse(linkURL);
                    if (linkURLOpen != null)
                    {
                        linkerDocument.LinkClicked(linkURLOpen);
                        linkIdsUpdated.Add(linkURLOpen);
                    }

                    strBuilder.Length = 0;
                    if (!string.IsNullOrEmpty(browser?.ShellPrefix))
                    {
                        strBuilder.Append(browser.ShellPrefix);
                    }

                    // Without a browser path only http, https and ftp links are opened, through
                    // the shell. With a path the URL is quoted and inner double quotes become
                    // single quotes, so a"b is passed as "a'b".
                    if (string.IsNullOrEmpty(browser?.Path))
                    {
                        if (IsWebLink(linkURL))
                        {
                            strBuilder.Append(linkURL);
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strBuilder.ToString()) { UseShellExecute = true });
                        }
                    }
                    else
                    {
                        strBuilder.Append("\"");
                        strBuilder.Append(linkURL.Replace("\"", "'"));
                        strBuilder.Append("\"");

                        System.Diagnostics.Process.Start(browser.Path, strBuilder.ToString());
                    }
                }
            }

            // Clicked links are refreshed as unedited, giving only view-state flags.
            Links_Refresh(linkIdsUpdated.ToArray(), false);
            return true;
        }

        private static bool IsWebLink(string linkURL)
        {
            Uri uri;
            // Requires an absolute URI with an http, https or ftp scheme; text without a scheme or
            // a mailto link returns false.
            return Uri.TryCreate(linkURL, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }

        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
        {
            // A memory cleanup is started and the command tab returns to the first tab whenever
            // the source changes.
            AppEnvironment.StartMemoryCleanup();
            CurrentCommandTab = 0;
            return true;
        }

        private bool Handler_LinkSelectionChanged(object sender, MsgSelectedLinksChanged msgSelectedLinks)
        {
            CurrentCommandTab = 0;
            RaisePropertyChanged(nameof(LinkCountView));
            RaisePropertyChanged(nameof(LinkCountSelection));
            return true;
        }

        private bool Handler_RefreshView(object sender, MsgRefreshView refreshView)
        {
            // The sender is excluded from refresh targeting only when it is an IRefreshable;
            // otherwise null is passed.
            IRefreshable refreshable = sender as IRefreshable;
            _refreshManager.MarkForRefresh(refreshable, refreshView.Elements, null);

            // Each refresh request also tells the sync manager which entities changed, mapped by
            // the current source type.
            _linkerDocument.LinkSyncManager.UpdateSyncEntities(refreshView.Elements.ToSyncEntity(_sourceSelector.SourceType));
            return true;
        }

        private bool Handler_LinkUpdated(object sender, MsgLinkUpdated linkUpdated)
        {
            // Updated links are refreshed as edited, and the total count is refetched in case
            // links were added or removed.
            Links_Refresh(linkUpdated.LinkURLs, true);

            StartFetchTotalLinkCount();
            return true;
        }
        #endregion

        #region Async. Support

        private void AsyncAutoFileComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Update.Automated.AutoFileLinksResult> tracker)
        {
            Action<WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Update.Automated.AutoFileLinksResult>> action = SyncAutoFileComplete;
            // Completion is posted to the application dispatcher before the result is read.
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        private void SyncAutoFileComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Update.Automated.AutoFileLinksResult> tracker)
        {
            var result = tracker.Result;
        }

        private void AsyncExportComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Exchange.Export.ExportResult> tracker)
        {
            Action<WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Exchange.Export.ExportResult>> action = SyncExportComplete;
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        private void SyncExportComplete(WelmeLio.Core.Architecture.Interface.ITracker<Linker.Engine.Actions.Exchange.Export.ExportResult> tracker)
        {
            try
            {
                Linker.Engine.Actions.Exchange.Export.ExportResult exportResult = null;
                exportResult = tracker.Result;

                // The export output goes to the clipboard, flagged as CSV when that format was
                // chosen. Any error is logged and shown as a message.
                Linker.Engine.Exchange.InteractiveExchange.SetClipboardText(exportResult.Output, exportResult.ExportFormat == Linker.Engine.Exchange.ExportFormat.CSV);
            }
            catch (Exception ex)
            {
                var errorMessage = new MsgShowMessage()
                {
                    Name = "Export Error",
                    Message = $"The following error occurred exporting the links: '{ex.Message}'."
                };

                AppLog.Output.WriteError("Export Error", ex);
                ((ZoneBase)ZoneApplication.Current).Mediator.SendOne(this, errorMessage);
            }
        }
        #endregion
        #endregion
    }
}

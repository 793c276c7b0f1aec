/*
 * Drives a four-page wizard that imports links from one or more exchange files into either a
 * document file on disk or one of the already-open documents. Parameters supplies the candidate
 * exchange files and open documents, and later receives the results. Changing CurrentPage runs
 * each page's side effects, while ActionNext and ActionPrevious choose the route between pages.
 * Entering the folder or tag page resolves the target through Target_OpenRefine, which sets
 * LinkerDocument and so feeds the folder and tag pickers. Reaching the preview page starts a
 * background extraction; a timer polls its tracker, and its result is marshalled back to the
 * dispatcher. CompleteOperation either copies the choices into Parameters or closes any document
 * the wizard opened itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.WPFGUI.ComponentViewModel;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Structure;
using Linker.WPFGUI.WindowViewModel.Import.Component;
using Linker.WPFGUI.WindowViewModel.Import.Mapper;
using Linker.WPFGUI.WindowViewModel.Import.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WPFGUI.Messages;

namespace Linker.WPFGUI.WindowViewModel.Import
{
    public class WindowImportExchangeModel : LinkerWindowViewModel
    {
        /// <summary>
        /// PageIndex exposes this enum's underlying value, so the declaration order (SelectTarget 0
        /// through PreviewLinks 3) is also the page order.
        /// </summary>
        public enum ImportPage
        {
            SelectTarget,
            SelectFolder,
            SelectTags,
            PreviewLinks,
        }
        /// <summary>
        /// DocumentFile means a path typed or browsed into FilePath; DocumentOpen means the single
        /// entry selected in OpenDocuments.
        /// </summary>
        public enum ImportTarget
        {
            DocumentFile,
            DocumentOpen,
        }


        private ImportParamsExchange _importParams;
        private FileSelectCollection _importFiles;
        private LinkerDocumentCollection _openDocuments;
        /// <summary>
        /// The resolved target document; while it is set, the folder and tag pickers are bound to
        /// it.
        /// </summary>
        private LinkerDocument _linkerDocument;
        /// <summary>
        /// True only when Target_OpenRefine loaded the document from disk itself, so Target_Close
        /// closes it; a document found among the already-open ones is never closed here.
        /// </summary>
        private bool _documentOpened;
        private ImportTarget _importTarget;
        private string _strFilePath;
        private ImportPage _importPage;
        private string _strImportDescription;
        private string _strImportMessage;

        /// <summary>
        /// Cached extraction result. Null means the links are not extracted yet or were discarded,
        /// and Source_CheckFetch keys off that.
        /// </summary>
        private LinkExCollection _listLinks;
        private readonly FolderSelectSingleModel _folderSelectSingle;
        private readonly TagSelectModel _tagSelect;
        private ListLinksAnchorModel _linksAnchorModel;
        private RelayCommand _relayCmdAddExchange;
        private RelayCommand _relayCmdBrowseDocument;
        private RelayCommand _relayCmdPrevious;
        private RelayCommand _relayCmdNext;
        private RelayCommand _relayCmdExpandFolders;
        private RelayCommand _relayCmdPreviewCheck;
        private RelayCommand _relayCmdPreviewExpand;
        private RelayCommand _cmdOpenLink;

        private bool _bIncludeFolders = true;

        /// <summary>
        /// Polls the running tracker every 100 ms for progress; it is enabled only while TaskTrack
        /// is non-null.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        private ITracker _trackerLinks;
        private int _progressLinkCount;
        private string _progressMessage = string.Empty;


        public WindowImportExchangeModel()
        {
            // Writing the backing fields directly skips the property setters, whose
            // Target_UpdateMessage call reads _importFiles, which is still null at this point.
            this.SettingsLoad();

            this._importFiles = new FileSelectCollection();
            this._openDocuments = new LinkerDocumentCollection();
            this._folderSelectSingle = new FolderSelectSingleModel();
            this._tagSelect = new TagSelectModel();

            this._timerUpdate.Tick += this._timerUpdate_Tick;

            this._timerUpdate.Interval = TimeSpan.FromMilliseconds(100.0);
            this._timerUpdate.IsEnabled = false;
        }


        protected override void DisposeObject()
        {
            this._timerUpdate.Tick -= this._timerUpdate_Tick;

            // Clearing Parameters unhooks the collection event handlers and empties both
            // collections before the base disposal runs.
            this.Parameters = null;
            base.DisposeObject();
        }


        protected override void OnZoneChanging()
        {
            if (this.Zone != null)
            {
                // Dropping the anchor model before the zone changes also unsubscribes its
                // check-changed handler through the LinksAnchorModel setter.
                this.LinksAnchorModel = null;
            }

            base.OnZoneChanging();
        }

        protected override void OnZoneChanged()
        {
            if (this.Zone != null)
            {
                // The preview tree is rebuilt for the new zone. SyncImportExtractComplete treats a
                // null model as "no zone" and drops late results.
                this.LinksAnchorModel = new ListLinksAnchorModel(this.AreaZone);
            }

            base.OnZoneChanged();
        }


        public ImportParamsExchange Parameters
        {
            get { return (this._importParams); }
            set
            {
                if (!Equals(this._importParams, value))
                {
                    // Handlers are detached before Clear so that clearing the old data doesn't run
                    // the check-all and message-update handlers against a half-replaced state.
                    if (this._importParams != null)
                    {
                        this._importFiles.CollectionChanged -= this._importFiles_CollectionChanged;
                        this._importFiles.CheckChanged -= this._importFiles_CheckChanged;
                        this._openDocuments.SelectionChanged -= this._openDocuments_SelectionChanged;

                        this._importFiles.Clear();
                        this._openDocuments.Clear();
                        this._linksAnchorModel.Links = null;
                    }

                    this._importParams = value;

                    if (this._importParams != null)
                    {
                        // Handlers are attached before Load, so any change events Load raises
                        // reach _importFiles_CollectionChanged, which marks the added exchange
                        // files checked.
                        this._importFiles.CollectionChanged += this._importFiles_CollectionChanged;
                        this._importFiles.CheckChanged += this._importFiles_CheckChanged;
                        this._openDocuments.SelectionChanged += this._openDocuments_SelectionChanged;

                        this._importFiles.Load(this._importParams.ExchangeFiles);
                        this._openDocuments.Load(this._importParams.Documents);

                        // Preselects the first open document when none is selected, so
                        // DocumentOpen mode starts with a usable target.
                        this.Target_CheckSelection();
                    }

                    this.UpdateMessage();
                    this.Target_UpdateMessage();
                    // The open-document count has just changed, so the view must re-read whether
                    // the list is usable.
                    this.RaisePropertyChanged(nameof(this.DocumentOpenListEnabled));
                }
            }
        }

        public FileSelectCollection ImportFiles
        {
            get { return (this._importFiles); }
        }

        public LinkerDocumentCollection OpenDocuments
        {
            get { return (this._openDocuments); }
        }

        public LinkerDocument LinkerDocument
        {
            get { return (this._linkerDocument); }
            private set
            {
                if (!Equals(this._linkerDocument, value))
                {
                    // The pickers are detached from the old document before the field changes, so
                    // they never point at a document that may be closed.
                    if (this._linkerDocument != null)
                    {
                        this._folderSelectSingle.Parameters = null;
                        this._tagSelect.Parameters = null;
                    }

                    this._linkerDocument = value;

                    if (this._linkerDocument != null)
                    {
                        // Both pickers get parameters bound to the new document;
                        // UpdateReturnParams later reads the chosen folder and tags back from
                        // these same Parameters objects.
                        this._folderSelectSingle.Parameters = new FolderSelectSingleParams(this._linkerDocument, true);
                        this._tagSelect.Parameters = new TagSelectParams(this._linkerDocument, true);
                    }

                    this.RaisePropertyChanged(nameof(this.LinkerDocument));
                }
            }
        }

        public FolderSelectSingleModel FolderSelectSingle
        {
            get { return (this._folderSelectSingle); }
        }

        public bool FolderSelectEnabled
        {
            get { return (true); }
        }

        public TagSelectModel TagSelect
        {
            get { return (this._tagSelect); }
        }

        public ListLinksAnchorModel LinksAnchorModel
        {
            get { return (this._linksAnchorModel); }
            set
            {
                if (!Equals(this._linksAnchorModel, value))
                {
                    if (this._linksAnchorModel != null)
                    {
                        this._linksAnchorModel.LinkCheckChangedChanged -= this._linksAnchorModel_LinkCheckChangedChanged;
                    }

                    this._linksAnchorModel = value;

                    if (this._linksAnchorModel != null)
                    {
                        // Each check change in the preview tree forces WPF to re-query command
                        // states, so the Import button follows the checked-link count.
                        this._linksAnchorModel.LinkCheckChangedChanged += this._linksAnchorModel_LinkCheckChangedChanged;
                    }

                    this.RaisePropertyChanged(nameof(this.LinksAnchorModel));
                }
            }
        }

        public int PageIndex
        {
            get { return ((int)this._importPage); }
        }

        public ImportPage CurrentPage
        {
            get { return (this._importPage); }
            set
            {
                // Only a real page change runs the side effects below, so setting the same page
                // twice does not restart extraction.
                if (this.SetAndNotify(ref this._importPage, value))
                {
                    this.RaisePropertyChanged(nameof(this.ImportTitle));
                    this.RaisePropertyChanged(nameof(this.PageIndex));

                    this.UpdateMessage();

                    switch (this._importPage)
                    {
                        case ImportPage.SelectTarget:
                            // Every page except the preview cancels running extraction and
                            // discards the cached links (killData true), so the next visit to the
                            // preview extracts again from the current source selection.
                            this.Background_Cancel(true);
                            this.Target_UpdateMessage();
                            break;

                        case ImportPage.SelectFolder:
                            this.Background_Cancel(true);
                            // Resolves and opens the target document before the folder picker is
                            // shown; the call returns at once when LinkerDocument is already set.
                            this.Target_OpenRefine();
                            this.ImportMessage = string.Empty;
                            break;

                        case ImportPage.SelectTags:
                            this.Background_Cancel(true);
                            this.Target_OpenRefine();
                            this.ImportMessage = string.Empty;
                            break;

                        case ImportPage.PreviewLinks:
                            // Starts extraction only when no links are cached, since the earlier
                            // pages already cleared the cache.
                            this.Source_CheckFetch();
                            this.ImportMessage = string.Empty;
                            break;
                    }
                }
            }
        }

        public string ImportTitle
        {
            get
            {
                StringBuilder strbTitle = new StringBuilder();

                // The title is simply the current page's enum name passed through AddSpace.
                strbTitle.Append(this._importPage.ToString().AddSpace());

                return (strbTitle.ToString());
            }
        }

        public string ImportDescription
        {
            get { return (this._strImportDescription); }
            set { this.SetAndNotify(ref this._strImportDescription, value); }
        }

        public string ImportMessage
        {
            get { return (this._strImportMessage); }
            set
            {
                if (this.SetAndNotify(ref this._strImportMessage, value))
                {
                    this.RaisePropertyChanged(nameof(this.ShowImportMessage));
                }
            }
        }

        public bool ShowImportMessage
        {
            get { return (!string.IsNullOrEmpty(this._strImportMessage)); }
        }

        public ImportTarget ImportMode
        {
            get { return (this._importTarget); }
            set
            {
                if (this.SetAndNotify(ref this._importTarget, value))
                {
                    // Switching between file and open-document targets closes the previously
                    // resolved document, so the next refine step resolves the new target.
                    this.Target_Close();

                    this.Target_UpdateMessage();
                    this.RaisePropertyChanged(nameof(this.DocumentFileEnabled));
                    this.RaisePropertyChanged(nameof(this.DocumentOpenEnabled));
                }
            }
        }

        public string FilePath
        {
            get { return (this._strFilePath); }
            set
            {
                if (this.SetAndNotify(ref this._strFilePath, value))
                {
                    // Any change to the path drops the resolved document (closing it when the
                    // wizard opened it), because it may no longer match the path.
                    this.Target_Close();
                    this.Target_UpdateMessage();
                }
            }
        }

        public bool DocumentFileEnabled
        {
            get { return (this._importTarget == ImportTarget.DocumentFile); }
        }

        public bool DocumentOpenEnabled
        {
            get { return (this._importTarget == ImportTarget.DocumentOpen); }
        }

        public bool DocumentOpenListEnabled
        {
            get { return (this._openDocuments.Count > 0); }
        }

        public bool IncludeFolders
        {
            get { return (this._bIncludeFolders); }
            set
            {
                if (this.SetAndNotify(ref this._bIncludeFolders, value))
                {
                    // Toggling folders after extraction rebuilds the preview tree from the cached
                    // link list without extracting again.
                    if (this._listLinks != null)
                    {
                        this._linksAnchorModel.Links = LinkExToTreeMapper.Transform(this._listLinks, this._bIncludeFolders, true);
                    }
                }
            }
        }


        public ITracker TaskTrack
        {
            get { return (this._trackerLinks); }
            set
            {
                if (this.SetAndNotify(ref this._trackerLinks, value))
                {
                    this.ProgressMessage = string.Empty;
                    this.ProgressLinkCount = 0;

                    // The timer runs only while a tracker is assigned. Clearing the tracker both
                    // stops polling and resets the progress display.
                    this._timerUpdate.IsEnabled = (this._trackerLinks != null);

                    this.RaisePropertyChanged(nameof(this.ShowLinkProgress));
                }
            }
        }

        public int ProgressLinkCount
        {
            get { return (this._progressLinkCount); }
            set { this.SetAndNotify(ref this._progressLinkCount, value); }
        }

        public string ProgressMessage
        {
            get { return (this._progressMessage); }
            set { this.SetAndNotify(ref this._progressMessage, value); }
        }

        public bool ShowLinkProgress
        {
            get
            {
                if (this._trackerLinks == null)
                {
                    return (false);
                }

                // Progress shows only while a tracker is assigned and reports itself incomplete.
                return (!this._trackerLinks.IsCompleted());
            }
        }

        public bool? CompleteOperation(string parameter)
        {
            // Settings are saved whichever button ended the wizard.
            this.SettingsSave();

            if (parameter == "Import")
            {
                // On Import, a document the wizard opened is not closed; it is handed back through
                // TargetDocument instead.
                this.UpdateReturnParams();

                return (true);
            }

            // Any other parameter counts as cancelling: a document the wizard opened from disk is
            // closed again before returning false.
            this.Target_Close();
            return (false);
        }

        public bool CanCompleteOperation(string parameter)
        {
            // Non-Import parameters are always allowed. Import needs the preview page, no
            // extraction still running, and at least one checked link; for example, on the preview
            // page with 3 checked links and no tracker, it returns true.
            return (parameter != "Import" ||
                    (this._importPage == ImportPage.PreviewLinks &&
                     !this.Background_IsActive() &&
                     this._linksAnchorModel.LinksChecked.Count > 0));
        }

        public RelayCommand CommandAddExchange
        {
            get { return (this._relayCmdAddExchange ?? (this._relayCmdAddExchange = new RelayCommand(this.ActionAddExchange, this.ActionCanAddExchange))); }
        }

        public RelayCommand CommandBrowseDocument
        {
            get { return (this._relayCmdBrowseDocument ?? (this._relayCmdBrowseDocument = new RelayCommand(this.ActionBrowseDocument, this.ActionCanBrowseDocument))); }
        }

        public RelayCommand CommandPrevious
        {
            get { return (this._relayCmdPrevious ?? (this._relayCmdPrevious = new RelayCommand(this.ActionPrevious, this.ActionCanPrevious))); }
        }

        public RelayCommand CommandNext
        {
            get { return (this._relayCmdNext ?? (this._relayCmdNext = new RelayCommand(this.ActionNext, this.ActionCanNext))); }
        }

        public RelayCommand CommandExpandFolders
        {
            get { return (this._relayCmdExpandFolders ?? (this._relayCmdExpandFolders = new RelayCommand(this.ActionExpandFolders, this.ActionCanExpandFolders))); }
        }

        public RelayCommand CommandPreviewCheck
        {
            get { return (this._relayCmdPreviewCheck ?? (this._relayCmdPreviewCheck = new RelayCommand(this.ActionPreviewCheck, this.ActionCanPreviewCheck))); }
        }

        public RelayCommand CommandPreviewExpand
        {
            get { return (this._relayCmdPreviewExpand ?? (this._relayCmdPreviewExpand = new RelayCommand(this.ActionPreviewExpand, this.ActionCanPreviewExpand))); }
        }

        public RelayCommand CommandOpenLink
        {
            get { return (this._cmdOpenLink ?? (this._cmdOpenLink = new RelayCommand(this.ActionOpenLink))); }
        }
        private void ActionAddExchange(object objParams)
        {
            MsgShowOpenFile msgShow = new MsgShowOpenFile
            {
                Title = "Open Exchange File",
                Filter = "WebLynx Exchange File (*.lnkxch)|*.lnkxch|All Files (*.*)|*.*",
                FileName = string.Empty,
                Multiselect = true,
            };

            // Proceeds only when SendOne reports the message was handled and Proceed is set; each
            // chosen path is then passed to AddReplace.
            if (ZoneApplication.Current.Mediator.SendOne(this, msgShow) && msgShow.Proceed)
            {
                foreach (String strFilePath in msgShow.FileNames)
                {
                    this._importFiles.AddReplace(strFilePath);
                }
            }
        }

        private bool ActionCanAddExchange(object objParam)
        {
            return (true);
        }

        private void ActionBrowseDocument(object objParams)
        {
            // CheckFileExists is false so a name that doesn't exist yet can be chosen for a new
            // document, while CheckPathExists keeps its folder existing, matching what
            // Target_HaveTarget accepts.
            MsgShowOpenFile msgShow = new MsgShowOpenFile
            {
                Title = "Open WebLynx File",
                Filter = "WebLynx File (*.linker)|*.linker|All Files (*.*)|*.*",
                FileName = this.FilePath,
                CheckFileExists = false,
                CheckPathExists = true,
            };

            if (ZoneApplication.Current.Mediator.SendOne(this, msgShow) && msgShow.Proceed)
            {
                this.FilePath = msgShow.FileName;
            }
        }

        private bool ActionCanBrowseDocument(object objParam)
        {
            return (this.DocumentFileEnabled);
        }

        private void ActionPrevious(object objParams)
        {
            switch (this._importPage)
            {
                case ImportPage.SelectFolder:
                    this.CurrentPage = ImportPage.SelectTarget;
                    break;

                case ImportPage.SelectTags:
                    this.CurrentPage = ImportPage.SelectFolder;
                    break;

                case ImportPage.PreviewLinks:
                    // Mirrors ActionNext: a target that cannot be refined (a new file) skipped the
                    // folder and tag pages, so going back returns straight to SelectTarget.
                    this.CurrentPage = (this.Target_CanRefine() ? ImportPage.SelectTags : ImportPage.SelectTarget);
                    break;
            }
        }

        private bool ActionCanPrevious(object objParam)
        {
            // Only the first page has no previous page.
            switch (this._importPage)
            {
                case ImportPage.SelectFolder:
                case ImportPage.SelectTags:
                case ImportPage.PreviewLinks:
                    return (true);
            }

            return (false);
        }

        private void ActionNext(object objParam)
        {
            switch (this._importPage)
            {
                case ImportPage.SelectTarget:
                    // A new document file has nothing to pick folders or tags from, so the wizard
                    // jumps straight to the preview; an existing file or open document goes
                    // through the folder page.
                    this.CurrentPage = (this.Target_CanRefine() ? ImportPage.SelectFolder : ImportPage.PreviewLinks);
                    break;

                case ImportPage.SelectFolder:
                    this.CurrentPage = ImportPage.SelectTags;
                    break;

                case ImportPage.SelectTags:
                    this.CurrentPage = ImportPage.PreviewLinks;
                    break;
            }
        }

        private bool ActionCanNext(object objParam)
        {
            switch (this._importPage)
            {
                case ImportPage.SelectTarget:
                    // Leaving the first page needs at least one checked exchange file and a valid
                    // target.
                    return (this.Source_HaveSource() && this.Target_HaveTarget());

                case ImportPage.PreviewLinks:
                    return (false);
            }

            // The folder and tag pages always allow Next, and clear any leftover message while
            // being queried.
            this.ImportMessage = string.Empty;
            return (true);
        }

        
        private void ActionExpandFolders(object objParams)
        {
            // Reads the command parameter as a string, with "none" passed to GetParameter;
            // unrecognised strings do nothing.
            string strParameter = objParams.GetParameter("none");

            switch (strParameter)
            {
                case "all":
                    // "none" keeps one layer open, and each "lN" opens N+1 layers; for example,
                    // "l2" calls ExpandLayers(3). "all" passes Int32.MaxValue so no depth limit
                    // applies.
                    this._folderSelectSingle.ExpandLayers(Int32.MaxValue);
                    return;

                case "none":
                    this._folderSelectSingle.ExpandLayers(1);
                    return;

                case "l1":
                    this._folderSelectSingle.ExpandLayers(2);
                    return;

                case "l2":
                    this._folderSelectSingle.ExpandLayers(3);
                    return;

                case "l3":
                    this._folderSelectSingle.ExpandLayers(4);
                    return;

                case "l4":
                    this._folderSelectSingle.ExpandLayers(5);
                    return;
            }
        }

        private bool ActionCanExpandFolders(object objParam)
        {
            return (true);
        }

        private void ActionPreviewCheck(object objParam)
        {
            // Check and expand actions on the preview are forwarded to the anchor model's own
            // commands, including their CanExecute rules.
            this._linksAnchorModel.CommandCheckItems.Execute(objParam);
        }

        private bool ActionCanPreviewCheck(object objParam)
        {
            return (this._linksAnchorModel.CommandCheckItems.CanExecute(objParam));
        }

        private void ActionPreviewExpand(object objParam)
        {
            this._linksAnchorModel.CommandExpandFolders.Execute(objParam);
        }

        private bool ActionCanPreviewExpand(object objParam)
        {
            return (this._linksAnchorModel.CommandExpandFolders.CanExecute(objParam));
        }

        private void ActionOpenLink(object objParams)
        {
            // Only a non-empty string parameter is sent up the zone as a request to open the link.
            if (objParams is string strLinkUri && !string.IsNullOrEmpty(strLinkUri))
            {
                this.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strLinkUri));
            }
        }


        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            // The tracker can be cleared between ticks, so the timer switches itself off instead
            // of reading a null tracker.
            if (this._trackerLinks == null)
            {
                this._timerUpdate.IsEnabled = false;
                return;
            }

            this.ProgressMessage = this._trackerLinks.GetStatusMessage();
            this.ProgressLinkCount = this._trackerLinks.TaskPosition;
        }

        private void _importFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Newly added exchange files start checked; after a Reset, every remaining entry
                // is checked again.
                case NotifyCollectionChangedAction.Add:
                    foreach (object objEntry in e.NewItems)
                    {
                        if (objEntry is ItemCheck<String> itemCheck)
                        {
                            itemCheck.IsChecked = true;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    foreach (ItemCheck<String> itemCheck in this._importFiles)
                    {
                        itemCheck.IsChecked = true;
                    }
                    break;
            }

            // The source-file part of the message depends on the file count and checked count, so
            // it is rebuilt after any collection change.
            this.Target_UpdateMessage();
        }

        private void _importFiles_CheckChanged(BoundItemCollection<string, ItemCheck<string>> sender, BoundCheckChangeEventArgs<string> args)
        {
            this.Target_UpdateMessage();
        }

        private void _openDocuments_SelectionChanged(BoundItemCollection<LinkerDocument, ItemSelect<LinkerDocument>> sender, BoundSelectChangeEventArgs<LinkerDocument> args)
        {
            if (args.Item == null)
            {
                return;
            }

            // Narrows the selection using the model of the entry whose change raised the event,
            // keeping the open-document list to a single choice as Target_HaveTarget requires.
            this._openDocuments.SetSelectedItems(item => Equals(item, args.Item.Model));

            // In DocumentOpen mode, a selection that no longer matches the resolved document drops
            // it, so the refine pages re-resolve to the new choice.
            if (this._importTarget == ImportTarget.DocumentOpen && !Equals(this.LinkerDocument, this._openDocuments.FirstSelectedEntry()?.Model))
            {
                this.Target_Close();
            }
        }

        private void _linksAnchorModel_LinkCheckChangedChanged(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }


        private bool Source_HaveSource()
        {
            // At least one exchange file must be checked to have any source.
            return (this._importFiles.CheckedCount > 0);
        }

        private void Target_CheckSelection()
        {
            if (this._openDocuments.Count > 0 && this._openDocuments.SelectedCount == 0)
            {
                this._openDocuments[0].IsSelected = true;
            }
        }

        private bool Target_HaveTarget()
        {
            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    // A file target is valid when the path, with ".linker" ensured, names an
                    // existing file or lies in an existing directory where a new document can be
                    // created; an empty result is rejected.
                    string strFilePath = FilePathCheck.EnsureExtension(this._strFilePath, ".linker");
                    if (string.IsNullOrEmpty(strFilePath))
                    {
                        return (false);
                    }

                    if (File.Exists(strFilePath))
                    {
                        return (true);
                    }

                    if (Directory.Exists(Path.GetDirectoryName(strFilePath)))
                    {
                        return (true);
                    }

                    break;
                case ImportTarget.DocumentOpen:
                    // An open-document target needs exactly one selected entry.
                    return (this._openDocuments.SelectedCount == 1);
            }

            return (false);
        }

        /// <summary>
        /// Three-way answer used for the target message. Null means no usable path (empty, or its
        /// directory is missing) or a non-file mode, false means an existing document will be
        /// opened, and true means a new one will be created.
        /// </summary>
        private bool? Target_IsNew()
        {
            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    if (string.IsNullOrEmpty(this._strFilePath))
                    {
                        return (null);
                    }

                    string strFilePath = FilePathCheck.EnsureExtension(this._strFilePath, ".linker");

                    if (File.Exists(strFilePath))
                    {
                        return (false);
                    }

                    if (Directory.Exists(Path.GetDirectoryName(strFilePath)))
                    {
                        return (true);
                    }

                    break;
            }

            return (null);
        }

        /// <summary>
        /// Refining (choosing a folder and tags) needs an existing document: always for an open
        /// one, and for a file only when it already exists on disk.
        /// </summary>
        private bool Target_CanRefine()
        {
            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    if (File.Exists(FilePathCheck.EnsureExtension(this._strFilePath, ".linker")))
                    {
                        return (true);
                    }
                    break;

                case ImportTarget.DocumentOpen:
                    return (true);
            }

            return (false);
        }

        private bool Target_OpenRefine()
        {
            if (this.LinkerDocument != null)
            {
                return (true);
            }

            LinkerDocument linkerDocument = null;
            bool bOpened = false;

            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    string strTargetPath = FilePathCheck.EnsureExtension(this._strFilePath, ".linker");

                    if (File.Exists(strTargetPath))
                    {
                        // Reuses an already-open document with the same file name (invariant
                        // culture, case-insensitive) instead of loading a second copy; only a load
                        // from disk sets bOpened.
                        linkerDocument = this._openDocuments.Find(doc => String.Equals(doc.FileName, strTargetPath, StringComparison.InvariantCultureIgnoreCase));

                        if (linkerDocument == null)
                        {
                            linkerDocument = DocumentMacros.OpenDocument(strTargetPath);
                            bOpened = true;
                        }
                    }
                    break;

                case ImportTarget.DocumentOpen:
                    linkerDocument = this._openDocuments.FirstSelectedEntry()?.Model;
                    break;
            }

            if (linkerDocument != null)
            {
                this.LinkerDocument = linkerDocument;
                // Recording bOpened alongside the document tells Target_Close whether this wizard
                // owns it and must close it.
                this._documentOpened = bOpened;
            }

            return (false);
        }

        /// <summary>
        /// Resolves the final target at Import time. A resolved document is returned as is; a file
        /// path with no existing file creates a new document. An existing file that was never
        /// resolved, or DocumentOpen mode with nothing resolved, yields null.
        /// </summary>
        private LinkerDocument Target_Check()
        {
            if (this.LinkerDocument != null)
            {
                return (this.LinkerDocument);
            }

            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    string strTargetPath = FilePathCheck.EnsureExtension(this._strFilePath, ".linker");

                    return (File.Exists(strTargetPath) ? null : DocumentMacros.CreateDocument(strTargetPath));
            }

            return (null);
        }

        private void Target_Close()
        {
            if (this.LinkerDocument == null)
            {
                return;
            }

            // The flag is reset before Close, and LinkerDocument is set to null afterwards, which
            // also detaches the folder and tag pickers.
            if (this._documentOpened)
            {
                this._documentOpened = false;
                this._linkerDocument.Close();
            }

            this.LinkerDocument = null;
        }

        private void Target_UpdateMessage()
        {
            // Source problems come first, then the target status, joined by a line break only when
            // earlier text exists. For example, no files plus a new path gives "Please add a
            // source WebLynx exchange file", a newline, then "A new WebLynx document will be
            // created".
            StringBuilder strbMessage = new StringBuilder();

            if (this._importFiles.Count == 0)
            {
                strbMessage.Append("Please add a source WebLynx exchange file");
            }
            else if (this._importFiles.CheckedCount == 0)
            {
                strbMessage.Append("Please select a source WebLynx exchange file");
            }

            switch (this._importTarget)
            {
                case ImportTarget.DocumentFile:
                    bool? bNew = this.Target_IsNew();

                    if (bNew.HasValue)
                    {
                        if (bNew.GetValueOrDefault())
                        {
                            if (strbMessage.Length > 0) { strbMessage.AppendLine(); }
                            strbMessage.Append("A new WebLynx document will be created");
                        }
                        else
                        {
                            if (strbMessage.Length > 0) { strbMessage.AppendLine(); }
                            strbMessage.Append("The WebLynx document will be opened");
                        }
                    }
                    else
                    {
                        if (strbMessage.Length > 0) { strbMessage.AppendLine(); }
                        strbMessage.Append("Please enter a WebLynx document file");
                    }
                    break;

                case ImportTarget.DocumentOpen:
                    // Open-document mode adds no target text, so only the source problems, if any,
                    // are shown.
                    break;
            }

            this.ImportMessage = strbMessage.ToString();
        }

        private void Source_CheckFetch()
        {
            if (this._listLinks == null)
            {
                // Only the currently checked exchange files are extracted.
                this.StartImportExtract(this._importFiles.GetCheckedItems().ToArray());
            }
        }

        private bool Background_IsActive()
        {
            // Extraction counts as running for as long as a tracker is assigned;
            // SyncImportExtractComplete clears it on completion.
            return (this._trackerLinks != null);
        }

        /// <summary>
        /// Cancelling signals the tracker and clears it, so a late completion callback from the
        /// cancelled extraction no longer matches the current tracker and is ignored.
        /// </summary>
        private void Background_Cancel(bool killData)
        {
            if (this._trackerLinks != null)
            {
                this._trackerLinks.Cancel();
                this.TaskTrack = null;
            }

            if (killData)
            {
                // With the cached links gone, the next visit to the preview page makes
                // Source_CheckFetch start a fresh extraction.
                this._listLinks = null;
            }
        }

        private void UpdateMessage()
        {
            switch (this._importPage)
            {
                case ImportPage.SelectTarget:
                    this.ImportDescription = "Select the exchange file from which to import and target document";
                    break;

                case ImportPage.SelectFolder:
                    this.ImportDescription = "Select or create the folder in which to place imported links";
                    break;

                case ImportPage.SelectTags:
                    this.ImportDescription = "Select or create any tags to apply to imported links";
                    break;

                case ImportPage.PreviewLinks:
                    this.ImportDescription = "Check the links before import";
                    break;
            }
        }


        private void StartImportExtract(String[] strSourcePaths)
        {
            // The returned tracker goes through TaskTrack, which starts the progress timer; the
            // completion callback receives this same tracker.
            this.TaskTrack = AsyncExchangeShared.StartImportExtract(strSourcePaths, null, ImportSource.File, this.AsyncImportExtractComplete);
        }

        private void AsyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
        {
            Action<ITracker<ImportExtractResult>> actionSync = this.SyncImportExtractComplete;
            // The completion callback is marshalled to the WPF application dispatcher, so the
            // handler that sets bound properties and the preview tree runs there.
            Application.Current.Dispatcher.BeginInvoke(actionSync, tracker);
        }

        private void SyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
        {
            // A null anchor model means the zone was detached, so there is nowhere to show the
            // result.
            if (this._linksAnchorModel == null)
            {
                return;
            }

            // A tracker that is no longer the current one belongs to cancelled or replaced work,
            // and its result is ignored.
            if (!ReferenceEquals(tracker, this._trackerLinks))
            {
                return;
            }

            ImportExtractResult result = null;

            // Clearing the tracker stops the progress timer and lets CanCompleteOperation enable
            // Import.
            this.TaskTrack = null;

            result = tracker?.Result;

            // With no result, _listLinks stays null and the preview stays empty until the page is
            // entered again.
            if (result != null)
            {
                this._listLinks = result.Links;
                this._linksAnchorModel.Links = LinkExToTreeMapper.Transform(this._listLinks, this.IncludeFolders, false);

                if (this._listLinks.Count == 0)
                {
                    this.ImportMessage = "No links found.";
                }
            }

            // The link count and running state changed outside any UI input, so the command states
            // are re-queried explicitly.
            CommandManager.InvalidateRequerySuggested();
        }


        private void SettingsLoad()
        {
            this._strFilePath = this.ViewSettings.GetValue("FilePath", string.Empty);
            this._bIncludeFolders = this.ViewSettings.GetValue<bool>("IncludeFolders", true);
        }

        private void SettingsSave()
        {
            // The path is stored with ".linker" ensured, so the next SettingsLoad starts with the
            // normalised name.
            string strFilePath = FilePathCheck.EnsureExtension(this._strFilePath, ".linker");

            this.ViewSettings["FilePath"] = strFilePath;
            this.ViewSettings["IncludeFolders"] = this._bIncludeFolders;
        }

        private void UpdateReturnParams()
        {
            // When the target was never refined (a new file), the pickers have null Parameters, so
            // FolderSelected and TagsSelected come back null.
            this._importParams.TargetDocument = this.Target_Check();
            this._importParams.LinksChecked = new ReadOnlySet<LinkEx>(this._linksAnchorModel.LinksChecked, true);
            this._importParams.FolderSelected = this._folderSelectSingle.Parameters?.FolderSelected;
            this._importParams.TagsSelected = this._tagSelect.Parameters?.MakeTagPath();
        }
    }
}

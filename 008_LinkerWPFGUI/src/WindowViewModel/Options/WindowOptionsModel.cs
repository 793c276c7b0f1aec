/*
 * Drives the options window. It holds one OptionsParams session and shows one options page at a
 * time. It implements ISettingsContainer by forwarding to that session, so every page uses the
 * same caches. Assigning Parameters picks the document page when file settings exist, otherwise
 * the general page, and records a change-count baseline. ConfirmClose offers to save pending
 * changes, and CompleteOperation reports whether anything changed over the session.
 */
using Linker.WPFGUI.Interfaces.Settings;
using Linker.WPFGUI.WindowViewModel.Options.Params;
using Linker.WPFGUI.WindowViewModel.Options.ViewModel;
using Linker.WPFGUI.WindowViewModel.Options.ViewModelShared;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace Linker.WPFGUI.WindowViewModel.Options
{
    public class WindowOptionsModel : LinkerWindowViewModel, ISettingsContainer
    {
        private OptionsParams                       _optionsParams;
        /// <summary>
        /// Baseline of pending changes taken when Parameters is assigned, or -1 without parameters.
        /// Save is enabled while the current count exceeds it: with baseline 0, two edits give 0
        /// &lt; 2; after Save the count returns to 0 and Save is disabled again.
        /// </summary>
        private int                                 _intChangeCount;
        private OptionPageBase                      _objPanelModel;
        private RelayCommand                        _relayCmdShowFile;
        private RelayCommand                        _relayCmdShowGeneral;
        private RelayCommand                        _relayCmdShowDefaults;
        private RelayCommand                        _relayCmdSave;

        public WindowOptionsModel()
        {
        }

        protected override void DisposeObject()
        {
            // Clearing Parameters sets PanelItem to null, which calls PageClose on the current
            // page and so removes its event handlers.
            Parameters = null;
            base.DisposeObject();
        }

        public OptionsParams Parameters
        {
            get { return _optionsParams; }
            set
            {
                if (!Equals(_optionsParams, value))
                {
                    _optionsParams = value;
                    if (_optionsParams != null)
                    {
                        OptionPageBase objOptionPageModel = _optionsParams.HaveFileSettings ? 
                            (OptionPageBase)new OptionPageDocumentModel(this) : new OptionPageGeneralModel(this);

                        PanelItem = objOptionPageModel;
                    }
                    else
                    {
                        PanelItem = null;
                    }
                    SyncChangeCount();
                }
            }
        }

        public OptionPageBase PanelItem
        {
            get { return _objPanelModel; }
            set
            {
                if (!Equals(_objPanelModel, value))
                {
                    // The old page is closed before the new one opens, so a page that is no longer
                    // shown has dropped its event subscriptions.
                    _objPanelModel?.PageClose();
                    _objPanelModel = value;
                    _objPanelModel?.PageOpen();
                    RaisePropertyChanged("PanelItem");
                }
            }
        }

        /// <summary>
        /// These forwarders dereference the session directly, so pages may use them only after
        /// Parameters is set; DocumentSettings is null when no document is open.
        /// </summary>
        public IOptionCache DocumentSettings => _optionsParams.DocumentSettings;

        public IOptionCache ApplicationSettings => _optionsParams.ApplicationSettings;

        public IOptionCache UserSettings => _optionsParams.UserSettings;

        public bool? CompleteOperation(string parameter)
        {
            if (string.Equals(parameter, "Save"))
            {
                Options_Save();
            }
            // For the "Save" parameter, saving runs first. The result is true when any change was
            // saved or is still pending in this session, and false without parameters.
            return _optionsParams?.TotalChangeCount > 0;
        }

        public bool CanCompleteOperation(string parameter)
        {
            if (string.Equals(parameter, "Save"))
            {
                // Against a null session the lifted comparison is false, so saving is unavailable
                // until Parameters is set.
                return _intChangeCount < _optionsParams?.ChangeCount;
            }
            return true;
        }

        public bool ConfirmClose()
        {
            bool bClose = true;
            // Prompts only when something is unsaved; the session must be set, since it is not
            // null-checked here.
            if (_optionsParams.ChangeCount > 0)
            {
                var objParams = new MsgActionConfirmSingle()
                {
                    Name = "Confirm Close", 
                    Message = "The current settings have changed. Would you like to save them?",
                    ShowCancel = true
                };
                ZoneApplication.Current.Mediator.SendOne(this, objParams);
                // Proceed and Cancelled are read after SendOne returns: Proceed saves, Cancelled
                // keeps the window open, and answering no closes without saving.
                if (objParams.Proceed)
                {
                    Options_Save();
                }
                else
                {
                    bClose = !objParams.Cancelled;
                }

                if (bClose)
                {
                    // On close the caches are cleared, which drops any unsaved values; after a
                    // save they simply refetch from the stores on the next read.
                    Options_Clear();
                }
            }
            return bClose;
        }

        public RelayCommand CommandShowFile
        {
            get { return _relayCmdShowFile ?? (_relayCmdShowFile = new RelayCommand(ActionShowFile, CanShowFile)); }
        }

        private void ActionShowFile(object objParam)
        {
            // Each command builds a fresh page over the same session caches, so switching pages
            // keeps unsaved edits.
            PanelItem = new OptionPageDocumentModel(this);
        }

        private bool CanShowFile(object obj)
        {
            if (_optionsParams == null)
            {
                return false;
            }
            return _optionsParams.HaveFileSettings;
        }

        public RelayCommand CommandShowGeneral
        {
            get { return _relayCmdShowGeneral ?? (_relayCmdShowGeneral = new RelayCommand(ActionShowGeneral)); }
        }

        private void ActionShowGeneral(object objParam)
        {
            PanelItem = new OptionPageGeneralModel(this);
        }

        public RelayCommand CommandShowDefaults
        {
            get { return _relayCmdShowDefaults ?? (_relayCmdShowDefaults = new RelayCommand(ActionShowDefaultse)); }
        }

        private void ActionShowDefaultse(object objParam)
        {
            PanelItem = new OptionPageDefaultsModel(this);
        }

        public RelayCommand CommandSave
        {
            get { return _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave)); }
        }

        private void ActionSave(object objParam)
        {
            Options_Save();
        }

        private bool ActionCanSave(object objParam)
        {
            return _intChangeCount < _optionsParams?.ChangeCount;
        }

        private void Options_Save()
        {
            _optionsParams.Save();
        }

        private void Options_Clear()
        {
            _optionsParams.Clear();
        }

        private void SyncChangeCount()
        {
            if (_optionsParams == null)
            {
                _intChangeCount = -1;
            }
            else
            {
                _intChangeCount = _optionsParams.ChangeCount;
            }
        }
    }
}

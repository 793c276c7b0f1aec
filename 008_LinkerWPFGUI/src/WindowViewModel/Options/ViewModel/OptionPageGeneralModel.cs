/*
 * Options page for general user preferences: last-file auto-open, the "Browser/MaxOpen" number, a
 * landing-zone background check, and two linked browser lists. The enabled list holds every
 * detected browser and stores its selection as pipe-joined identities. The default list is rebuilt
 * from the enabled selection and stores one identity. PageOpen loads both lists before subscribing
 * to their events, and PageClose unsubscribes.
 */
using System;
using System.Linq;
using Linker.Engine.Helper;
using Linker.WPFGUI.Interfaces.Settings;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.WindowViewModel.Options.Component;
using Linker.WPFGUI.WindowViewModel.Options.ViewModelShared;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModel
{
    public class OptionPageGeneralModel : OptionPageBase
    {
        private readonly PanelBackgroundChecksModel             _backgroundCheckLZ;
        private readonly BrowserCollection                      _browsersEnabled;
        private readonly BrowserCollection                      _browsersDefault;

        public OptionPageGeneralModel(ISettingsContainer settingsContainer) : base(settingsContainer)
        {
            _browsersEnabled = new BrowserCollection();
            _browsersDefault = new BrowserCollection();

            _backgroundCheckLZ = new PanelBackgroundChecksModel(settingsContainer.UserSettings, "LandingZone"); 
        }

        public override string Title => "General Settings";

        protected internal override void PageOpen()
        {
            BrowsersEnabled_Load();
            BrowsersEnabled_ApplySetting();

            // The default list is loaded only after the enabled selection is applied, because it
            // is built from the enabled items that are selected.
            BrowsersDefault_Load();
            BrowsersDefault_ApplySetting();
            // Falls back to the first browser when the stored default is not among the enabled
            // ones.
            BrowsersDefault_CheckSelection();

            // Subscribed last so that the initial loading and selection above runs no save
            // handler.
            _browsersEnabled.SelectionChanged += _browsersEnabled_SelectionChanged;
            _browsersDefault.SelectionChanged += _browsersDefault_SelectionChanged;
            _browsersDefault.CollectionChanged += _browsersDefault_CollectionChanged;
        }

        protected internal override void PageClose()
        {
            _browsersEnabled.SelectionChanged -= _browsersEnabled_SelectionChanged;
            _browsersDefault.SelectionChanged -= _browsersDefault_SelectionChanged;
            _browsersDefault.CollectionChanged -= _browsersDefault_CollectionChanged;
        }

        public bool AutoOpenLastFile
        {
            // Defaults to true when nothing is stored; the setter raises PropertyChanged only when
            // SetValue reports a change, so writing the same value again stays silent.
            get { return SettingsContainer.UserSettings.GetValue("Application/LastFileAutoOpen", true); }
            set
            {
                if (SettingsContainer.UserSettings.SetValue("Application/LastFileAutoOpen", value))
                {
                    RaisePropertyChanged("AutoOpenLastFile");
                }
            }
        }

        public PanelBackgroundChecksModel BackgroundCheckLZ => _backgroundCheckLZ;

        public BrowserCollection BrowsersEnabled => _browsersEnabled;

        public BrowserCollection BrowsersDefault => _browsersDefault;

        public int BrowserMaxOpen
        {
            get { return SettingsContainer.UserSettings.GetValue("Browser/MaxOpen", 10); }
            set
            {
                if (SettingsContainer.UserSettings.SetValue("Browser/MaxOpen", value))
                {
                    RaisePropertyChanged("BrowserMaxOpen");
                }
            }
        }

        private void _browsersEnabled_SelectionChanged(BoundItemCollection<BrowserSource, ItemSelect<BrowserSource>> sender, BoundSelectChangeEventArgs<BrowserSource> args)
        {
            // Persists the new enabled set, then rebuilds the default list so it offers only
            // enabled browsers.
            BrowsersEnabled_SaveSetting();
            BrowsersDefault_Load();
        }

        private void _browsersDefault_SelectionChanged(BoundItemCollection<BrowserSource, ItemSelect<BrowserSource>> sender, BoundSelectChangeEventArgs<BrowserSource> args)
        {
            if (args.Item == null)
            {
                return;
            }

            // Reapplies the selection with a predicate that matches only the browser from the
            // event, then writes that browser as the default.
            _browsersDefault.SetSelectedItems(item => Equals(item, args.Item.Model));
            BrowsersDefault_SaveSetting();
        }

        private void _browsersDefault_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Whenever the default list's contents change, the stored default is reapplied and the
            // first entry is picked if the stored default is gone.
            BrowsersDefault_ApplySetting();
            BrowsersDefault_CheckSelection();
        }

        private void BrowsersEnabled_Load()
        {
            _browsersEnabled.Load(Linker.Engine.Helper.BrowserHelper.GetBrowsers().Select(brw => new BrowserSource(brw)));
        }

        private void BrowsersEnabled_ApplySetting()
        {
            // RemoveEmptyEntries turns both an empty value and an all-separator value into no
            // entries, and then every browser except "IEXPLORE.EXE" starts enabled.
            // "CHROME.EXE|FIREFOX.EXE" enables exactly those two, matched case-sensitively. Saving
            // with nothing enabled stores an empty string, so the next open falls back to that
            // default set.
            string[] strEnabled = SettingsContainer.UserSettings.GetValue("Browser/Enabled", string.Empty).Split(new[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
            if (strEnabled.Length == 0)
            {
                _browsersEnabled.SetSelectedItems(item => !string.Equals(item.Identity, "IEXPLORE.EXE"));
            }
            else
            {
                _browsersEnabled.SetSelectedItems(item => strEnabled.Contains(item.Identity));
            }
        }

        private void BrowsersEnabled_SaveSetting()
        {
            // Identities are joined with "|" in list order, the format
            // BrowsersEnabled_ApplySetting splits.
            string strNew = string.Join("|", _browsersEnabled.GetSelectedItems().Select(item => item.Identity));
            SettingsContainer.UserSettings.SetValue("Browser/Enabled", strNew);
        }

        private void BrowsersDefault_Load()
        {
            _browsersDefault.Load(BrowsersEnabled.Where(item => item.IsSelected).Select(item => item.Model));
        }

        private void BrowsersDefault_ApplySetting()
        {
            string strDefault = SettingsContainer.UserSettings.GetValue("Browser/Default", string.Empty); 
            // Exact, case-sensitive match against the stored identity; when none matches, nothing
            // is selected here.
            _browsersDefault.SetSelectedItems(item => item.Identity == strDefault);
        }

        private void BrowsersDefault_CheckSelection()
        {
            if (_browsersDefault.Count > 0 && _browsersDefault.SelectedCount == 0)
            {
                _browsersDefault[0].IsSelected = true;
            }
        }

        private void BrowsersDefault_SaveSetting()
        {
            // With no selection, the stored default becomes null.
            string strDefault = _browsersDefault.FirstSelectedItem()?.Identity;
            SettingsContainer.UserSettings.SetValue("Browser/Default", strDefault);
        }
    }
}

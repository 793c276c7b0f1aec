/*
 * Options page with one background-check panel bound to the user settings under the "Defaults"
 * prefix; PageOpen and PageClose are empty, so switching to or from this page hooks and unhooks
 * nothing.
 */
using Linker.WPFGUI.Interfaces.Settings;
using Linker.WPFGUI.WindowViewModel.Options.ViewModelShared;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModel
{
    public class OptionPageDefaultsModel : OptionPageBase
    {
        private PanelBackgroundChecksModel _backgroundCheck;

        public OptionPageDefaultsModel(ISettingsContainer settingsContainer) : base(settingsContainer)
        {
            _backgroundCheck = new PanelBackgroundChecksModel(settingsContainer.UserSettings, "Defaults");
        }

        public override string Title => "Default Settings";

        protected internal override void PageOpen()
        {
        }

        protected internal override void PageClose()
        {
        }

        public PanelBackgroundChecksModel BackgroundCheck => _backgroundCheck;
    }
}

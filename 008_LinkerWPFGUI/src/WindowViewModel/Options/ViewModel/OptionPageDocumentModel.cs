/*
 * Options page with one background-check panel bound to the document's option cache with an empty
 * prefix. PageOpen and PageClose are empty. DocumentSettings is null without a document, so the
 * window creates this page only when file settings exist or through its guarded command.
 */
using Linker.WPFGUI.Interfaces.Settings;
using Linker.WPFGUI.WindowViewModel.Options.ViewModelShared;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModel
{
    public class OptionPageDocumentModel : OptionPageBase
    {
        private PanelBackgroundChecksModel _backgroundCheck;

        public OptionPageDocumentModel(ISettingsContainer settingsContainer) : base(settingsContainer)
        {
            _backgroundCheck = new PanelBackgroundChecksModel(settingsContainer.DocumentSettings, string.Empty);
        }

        public override string Title => "Document Settings";

        protected internal override void PageClose()
        {
        }

        protected internal override void PageOpen()
        {
        }

        public PanelBackgroundChecksModel BackgroundCheck => _backgroundCheck;
    }
}

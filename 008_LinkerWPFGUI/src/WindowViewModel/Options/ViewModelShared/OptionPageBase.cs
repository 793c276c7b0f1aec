using Linker.WPFGUI.Interfaces.Settings;
using WelmeLio.Core.Common;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModelShared
{
    /// <summary>
    /// Base class for option pages
    /// </summary>
    public abstract class OptionPageBase : NotificationObject
    {
        /// <summary>
        /// Set once in the constructor and exposed to subclasses only.
        /// </summary>
        private readonly ISettingsContainer _settingsContainer;

        /// <summary>
        /// Constructor
        /// </summary>
        protected OptionPageBase(ISettingsContainer settingsContainer)
        {
            // Stored as given, with no null check.
            _settingsContainer = settingsContainer;
        }

        /// <summary>
        /// Page will be opened
        /// </summary>
        protected internal abstract void PageOpen();

        /// <summary>
        /// Page will be closed
        /// </summary>
        protected internal abstract void PageClose();

        /// <summary>
        /// Gets the settings container
        /// </summary>
        protected ISettingsContainer SettingsContainer
        {
            get { return _settingsContainer; }
        }

        /// <summary>
        /// Page title
        /// </summary>
        public abstract string Title { get; }
    }
}

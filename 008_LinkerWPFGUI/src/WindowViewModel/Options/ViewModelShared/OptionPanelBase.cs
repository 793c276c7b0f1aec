using Linker.WPFGUI.Interfaces.Settings;
using WelmeLio.Core.Common;

namespace Linker.WPFGUI.WindowViewModel.Options.ViewModelShared
{
    /// <summary>
    /// Base class options panel
    /// </summary>
    public abstract class OptionPanelBase : NotificationObject
    {
        /// <summary>
        /// The cache is stored as given and shared with subclasses, which read and write all their
        /// settings through it.
        /// </summary>
        private readonly IOptionCache _optionCache;

        protected OptionPanelBase(IOptionCache optionCache)
        {
            _optionCache = optionCache;
        }

        /// <summary>
        /// Gets the option cache
        /// </summary>
        protected IOptionCache OptionCache { get { return _optionCache; } }
    }
}

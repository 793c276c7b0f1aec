/*
 * Base for window view models. Construction and disposal call InDesignMode, disposal then runs the
 * base teardown, and registry add and remove notifications are forwarded to the base unchanged.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace Linker.WPFGUI.WindowViewModel.Shared
{
    public abstract class LinkerWindowViewModel : BaseWindowViewModel
    {
        protected LinkerWindowViewModel()
        {
            InDesignMode();
        }

        protected override void DisposeObject()
        {
            InDesignMode();
            base.DisposeObject();
        }

        protected override void OnRegistryModelAdded(object viewModel)
        {
            base.OnRegistryModelAdded(viewModel);
        }
        protected override void OnRegistryModelRemoved(object viewModel)
        {
            base.OnRegistryModelRemoved(viewModel);
        }
    }
}

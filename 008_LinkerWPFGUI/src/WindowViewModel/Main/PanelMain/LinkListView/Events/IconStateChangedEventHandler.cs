/*
 * Delegate for icon-state change events that carry IconStateChangedEventArgs.
 */
namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView.Events
{
    public delegate void IconStateChangedEventHandler(object sender, IconStateChangedEventArgs e);
}

/*
 * A tag container for links that adds a check-all command.
 */
namespace Linker.WPFGUI.Interfaces
{
    public interface ILinkTagContainer : ITagContainer
    {
        // Nav
        System.Windows.Input.ICommand CommandCheckAll { get; }
    }
}

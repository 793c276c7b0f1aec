/*
 * Commands shared by panels that show tags: selecting all or none, and adding, deleting or editing
 * a tag. ISourceLinkTags and ILinkTagContainer build on these.
 */
namespace Linker.WPFGUI.Interfaces
{
    public interface ITagContainer
    {
        #region - Interface - Commands

        // Nav
        System.Windows.Input.ICommand CommandSelectAll { get; }
        System.Windows.Input.ICommand CommandSelectNone { get; }

        // Change
        System.Windows.Input.ICommand CommandAddTag { get; }
        System.Windows.Input.ICommand CommandDeleteTag { get; }
        System.Windows.Input.ICommand CommandTagEdit { get; }

        #endregion
    }
}

/*
 * Sort and group choices for link views, and the ILinkContainer contract that link panels
 * implement. It provides link and selection counts, clipboard, selection and edit commands, and
 * queries that return the first selected LinkView, all selected ones, or all of them.
 */
namespace Linker.WPFGUI.Interfaces
{
    // Link Wrappers -----
    public enum LinkViewSort
    {
        Name,
        Rating,
        Link,
        Site,
        DateAdded,
        DateLastChecked,
        DateLastClicked,
    }

    public enum LinkViewGroup
    {
        None,
        Status,
        Rating,
        Site,
        Undefined,
    }

    public interface ILinkContainer : WelmeLio.Core.MVVM.Interface.IViewModel
    {
        int LinkCount { get; }
        int SelectionCount { get; }

        // Nav
        System.Windows.Input.ICommand CommandCut { get; }
        System.Windows.Input.ICommand CommandCopy { get; }
        System.Windows.Input.ICommand CommandPaste { get; }
        System.Windows.Input.ICommand CommandSelectAll { get; }
        System.Windows.Input.ICommand CommandSelectNone { get; }

        // Change
        System.Windows.Input.ICommand CommandAddLink { get; }
        System.Windows.Input.ICommand CommandEditItem { get; }
        System.Windows.Input.ICommand CommandDeleteItem { get; }
        System.Windows.Input.ICommand CommandDeleteContent { get; }


        /// <summary>
        /// Takes an array of link identifiers and answers with a single LinkViewState for the whole
        /// array: Visible, Selected or None.
        /// </summary>
        LinkViewState GetLinkViewState( Linker.Storage.Contract.Interface.Common.ILinkID[] linkUrls);
        Linker.Storage.Contract.Model.Composite.LinkView GetFirstSelected( );
        System.Collections.Generic.IEnumerable<Linker.Storage.Contract.Model.Composite.LinkView> GetSelectedLinks(  );
        System.Collections.Generic.IEnumerable<Linker.Storage.Contract.Model.Composite.LinkView> GetAllLinks(  );
    }

    public enum LinkViewState
    {
        Visible,
        Selected,
        None,
    }
}

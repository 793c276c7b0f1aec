/*
 * Commands that a folder-based link source exposes for changing its folder tree: adding, editing
 * and deleting folders, moving or copying them into other folders or up to the parent, copying or
 * moving a location into a construct, merging folders, and removing empty ones.
 */
using System.Windows.Input;

namespace Linker.WPFGUI.Interfaces
{
    public interface ISourceLinkFolders : ISourceLink
    {
        #region - Interface - Commands

        // Change
        ICommand CommandAddFolder { get; }
        ICommand CommandDeleteFolder { get; }
        ICommand CommandEditFolder { get; }

        ICommand CommandMoveFolderToParent { get; }
        ICommand CommandCopyFolderToFolder { get; }
        ICommand CommandMoveFolderToFolder { get; }

        ICommand CommandCopyLocationToConstruct { get; }
        ICommand CommandMoveLocationToConstruct { get; }

        ICommand CommandMergeFoldersChildren { get; }
        ICommand CommandMergeFolderIntoParent { get; }
        ICommand CommandMergeFolderToFolder { get; }
        ICommand CommandRemoveEmptyFolders { get; }

        #endregion
    }
}

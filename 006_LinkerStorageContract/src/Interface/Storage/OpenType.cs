/*
 * Names the fixed link lists the UI can open, passed as the view type to the storage factories
 * that build fetch and update views.
 */
namespace Linker.Storage.Contract.Interface.Storage
{
    /// <summary> Predetermined lists for the UI Links View </summary>
    public enum OpenType
    {
        /// <summary>
        /// All is first, so it is zero and the enum's default.
        /// </summary>
        All,
        New,
        Expired,
        Redirected,
        Missing,
        Errored,
        Multiple_Folders,
        No_Folders,
        No_Tags,
        Deleted,
        CheckedOut,
        MyNotes,
        Recent,
        Bookmarks,
        FileOrFolder,
        Folder,
        FolderAll,
        FolderUnread,
        Construct,
        ConstructAll,
        ConstructUnread,
        FavoriteView,
        Garbage,
        DeletedLibrary,
        Other
    }
}

// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail folder with its subfolders and items.
    /// </summary>
    public interface MAPIFolder
    {
        /// <summary>
        /// Display name of the folder.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Outlook folder path, e.g. \\Personal Folders\Inbox.
        /// </summary>
        string FolderPath { get; }

        /// <summary>
        /// Subfolders.
        /// </summary>
        Folders Folders { get; }

        /// <summary>
        /// Items in the folder.
        /// </summary>
        Items Items { get; }
    }
}

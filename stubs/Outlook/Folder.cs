// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// A mail folder held in memory.
    /// </summary>
    internal class Folder : MAPIFolder
    {
        /// <summary>
        /// A folder at the given Outlook folder path.
        /// </summary>
        public Folder(string strFolderPath)
        {
            FolderPath = strFolderPath;
            Folders = new FolderList(strFolderPath);
        }

        /// <summary>
        /// Outlook folder path, e.g. \\Personal Folders\Inbox.
        /// </summary>
        public string FolderPath { get; }

        /// <summary>
        /// Display name of the folder.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Subfolders.
        /// </summary>
        public Folders Folders { get; }

        /// <summary>
        /// Items in the folder.
        /// </summary>
        public Items Items { get; } = new ItemList();
    }
}

// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Folders held in memory, in the order they were added.
    /// </summary>
    internal class FolderList : Folders
    {
        private readonly List<MAPIFolder> _lstFolders = new List<MAPIFolder>();
        private readonly string _strParentPath;

        /// <summary>
        /// The folders below the folder of the given path (a lone backslash for the top folders).
        /// </summary>
        public FolderList(string strParentPath)
        {
            _strParentPath = strParentPath;
        }

        /// <summary>
        /// Number of folders.
        /// </summary>
        public int Count => _lstFolders.Count;

        /// <summary>
        /// Makes a new folder with the given name and returns it.
        /// </summary>
        public MAPIFolder Add(string Name, object Type = null)
        {
            Folder folder = new Folder(_strParentPath + "\\" + Name) { Name = Name };
            _lstFolders.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => _lstFolders.GetEnumerator();
    }
}

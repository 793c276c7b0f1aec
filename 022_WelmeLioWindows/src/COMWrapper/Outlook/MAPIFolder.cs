using System.Collections.Generic;
using OL = Microsoft.Office.Interop.Outlook;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// A mail folder of Outlook.
    /// </summary>
    public class MAPIFolder
    {
        #region Members

        private readonly OL.MAPIFolder _olFolder;

        #endregion

        #region Constructor

        internal MAPIFolder(OL.MAPIFolder olFolder)
        {
            _olFolder = olFolder;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Display name of the folder.
        /// </summary>
        public string Name => _olFolder.Name;

        #endregion

        #region Methods

        /// <summary>
        /// The mail messages in the folder; other items (contacts, appointments ...) are skipped.
        /// </summary>
        public IEnumerable<MailItem> IterateMailItems()
        {
            foreach (object objItem in _olFolder.Items)
            {
                if (objItem is OL.MailItem olMailItem)
                    yield return new MailItem(olMailItem);
            }
        }

        /// <summary>
        /// The direct subfolders of the folder.
        /// </summary>
        public IEnumerable<MAPIFolder> IterateSubFolders()
        {
            foreach (OL.MAPIFolder olSubFolder in _olFolder.Folders)
            {
                yield return new MAPIFolder(olSubFolder);
            }
        }

        #endregion
    }
}

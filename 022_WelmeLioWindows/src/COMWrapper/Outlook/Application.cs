using System;
using System.Runtime.InteropServices;
using OL = Microsoft.Office.Interop.Outlook;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// The Outlook application; Dispose releases the COM reference but leaves Outlook running.
    /// </summary>
    public class Application : IDisposable
    {
        #region Members

        private OL.Application _olApplication;

        #endregion

        #region Constructor

        internal Application(OL.Application olApplication)
        {
            _olApplication = olApplication;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The namespace of a data source, e.g. "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string strType)
        {
            return new NameSpace(_olApplication.GetNamespace(strType));
        }

        /// <summary>
        /// Finds a folder by its Outlook folder path, e.g. "\\Personal Folders\Inbox\News": the
        /// store's top folder first, then each subfolder by name, ignoring case.
        /// </summary>
        /// <returns>The folder, or null when the path names no folder</returns>
        public MAPIFolder FolderFromPath(string strFolderPath)
        {
            string[] astrNames = (strFolderPath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            OL.MAPIFolder olFolder = null;
            OL.Folders olFolders = _olApplication.Session.Folders;
            foreach (string strName in astrNames)
            {
                olFolder = null;
                foreach (OL.MAPIFolder olChild in olFolders)
                {
                    if (string.Equals(olChild.Name, strName, StringComparison.OrdinalIgnoreCase))
                    {
                        olFolder = olChild;
                        break;
                    }
                }
                if (olFolder == null)
                    return null;
                olFolders = olFolder.Folders;
            }
            return olFolder == null ? null : new MAPIFolder(olFolder);
        }

        /// <summary>
        /// Lets the user pick a folder in Outlook's folder picker.
        /// </summary>
        /// <returns>The picked folder's path, or null when none was picked</returns>
        public string SelectFolder()
        {
            OL.MAPIFolder olFolder = _olApplication.Session.PickFolder();
            return olFolder?.FolderPath;
        }

        /// <summary>
        /// True when the Outlook folder path names a folder.
        /// </summary>
        public bool FolderIsValidPath(string strFolderPath)
        {
            return FolderFromPath(strFolderPath) != null;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (_olApplication != null)
            {
                if (Marshal.IsComObject(_olApplication))
                    Marshal.ReleaseComObject(_olApplication);
                _olApplication = null;
            }
        }

        #endregion
    }
}

/*
 * Keeps a stack of folder names entered during a recursive walk and joins them with the platform
 * directory separator. The joined string is cached until the next EnterFolder or ExitFolder clears
 * it. For example, entering "Inbox" then "Work" gives Inbox\Work on Windows. With nothing entered,
 * CurrentPath is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Exchange.Common
{
    public class PathTracker
    {
        private readonly List<string> _listFolders = new List<string>();
        private string _strFolderCurrent;

        public bool HavePath => _listFolders.Count > 0;
        public int Depth => _listFolders.Count;
        public string CurrentPath => _strFolderCurrent ?? (_strFolderCurrent = CompilePath());

        public void EnterFolder(string folderExport)
        {
            _listFolders.Add(folderExport);
            _strFolderCurrent = null;
        }

        public void ExitFolder()
        {
            // Each call must pair with an EnterFolder. Exiting with an empty stack makes
            // RemoveAt(-1) throw ArgumentOutOfRangeException.
            _listFolders.RemoveAt(_listFolders.Count-1);
            _strFolderCurrent = null;
        }

        private string CompilePath()
        {
            if (_listFolders.Count == 0)
                return string.Empty;

            StringBuilder sbFolders = new StringBuilder();

            for (int iIndex = 0; iIndex < _listFolders.Count; iIndex++)
            {
                if (iIndex > 0)
                    sbFolders.Append(Path.DirectorySeparatorChar);

                sbFolders.Append(_listFolders[iIndex]);
            }

            return sbFolders.ToString();
        }
    }
}

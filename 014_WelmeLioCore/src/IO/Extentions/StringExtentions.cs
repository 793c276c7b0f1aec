using System.IO;

namespace WelmeLio.Core.IO.Extentions
{
    /// <summary>
    /// File name helpers on path text
    /// </summary>
    public static class StringExtentions
    {
        /// <summary>
        /// The full path in the folder of a file name no file has yet: the name itself, else the
        /// name numbered from 2 before its extension ("My Bookmarks 2.linker", "My Bookmarks 3.linker" ...)
        /// </summary>
        public static string GetNextAvailableFileName(string strDirectory, string strFileName)
        {
            string strPath = Path.Combine(strDirectory, strFileName);
            string strName = Path.GetFileNameWithoutExtension(strFileName);
            string strExtension = Path.GetExtension(strFileName);
            for (int intNumber = 2; File.Exists(strPath) || Directory.Exists(strPath); intNumber++)
                strPath = Path.Combine(strDirectory, strName + " " + intNumber + strExtension);
            return strPath;
        }
    }
}

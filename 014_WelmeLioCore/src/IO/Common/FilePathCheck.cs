using System;
using System.IO;

namespace WelmeLio.Core.IO.Common
{
    /// <summary>
    /// Checks on file paths typed or chosen by the user.
    /// </summary>
    public static class FilePathCheck
    {
        private static readonly char[] _achInvalidFileName = "<>:\"/\\|?*".ToCharArray();

        /// <summary>
        /// True when a file could be saved at the path: it names a file whose name holds no
        /// invalid character, in a folder that exists.
        /// </summary>
        public static bool IsValidSaveLocation(string strPath)
        {
            if (string.IsNullOrWhiteSpace(strPath))
                return false;
            try
            {
                string strFullPath = Path.GetFullPath(strPath);
                string strFileName = Path.GetFileName(strFullPath);
                if (string.IsNullOrWhiteSpace(strFileName)
                    || strFileName.IndexOfAny(_achInvalidFileName) >= 0
                    || strFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return false;

                string strDirectory = Path.GetDirectoryName(strFullPath);
                return !string.IsNullOrEmpty(strDirectory) && Directory.Exists(strDirectory);
            }
            catch (Exception)
            {
                // A path the system cannot even resolve is no place to save.
                return false;
            }
        }

        /// <summary>
        /// The path with the extension (e.g. ".linker") added when it does not already end with it
        /// (any case); an empty path stays empty.
        /// </summary>
        public static string EnsureExtension(string strPath, string strExtension)
        {
            if (string.IsNullOrEmpty(strPath) || strPath.EndsWith(strExtension, StringComparison.OrdinalIgnoreCase))
                return strPath;
            return strPath + strExtension;
        }

        /// <summary>
        /// The folder the path names, or holds the file it names, when that folder exists;
        /// otherwise strDefault.
        /// </summary>
        public static string ValidDirectory(string strPath, string strDefault)
        {
            if (string.IsNullOrWhiteSpace(strPath))
                return strDefault;
            try
            {
                string strFullPath = Path.GetFullPath(strPath);
                if (Directory.Exists(strFullPath))
                    return strFullPath;
                string strDirectory = Path.GetDirectoryName(strFullPath);
                return !string.IsNullOrEmpty(strDirectory) && Directory.Exists(strDirectory) ? strDirectory : strDefault;
            }
            catch (Exception)
            {
                // A path the system cannot resolve gives the default folder.
                return strDefault;
            }
        }
    }
}

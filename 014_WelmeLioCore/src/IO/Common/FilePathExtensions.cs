using System.IO;

namespace WelmeLio.Core.IO.Common
{
    /// <summary>
    /// Checks on file paths, as extensions of the path text
    /// </summary>
    public static class FilePathExtensions
    {
        /// <summary>
        /// The path with the extension added when it does not already end with it
        /// </summary>
        public static string EnsureExtension(this string strPath, string strExtension)
        {
            return FilePathCheck.EnsureExtension(strPath, strExtension);
        }

        /// <summary>
        /// True when a new file could be made at the path: a valid save location where no file is yet
        /// </summary>
        public static bool IsValidNewLocation(this string strPath)
        {
            return FilePathCheck.IsValidSaveLocation(strPath) && !File.Exists(strPath);
        }
    }
}

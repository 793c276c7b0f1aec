using System.IO;
using System.Text;

namespace WelmeLio.Core.IO.Extentions
{
    /// <summary>
    /// File helpers for working on a copy of a file while the original stays held open.
    /// </summary>
    public static class FileSystemExtentions
    {
        private const int CopyBufferSize = 0x10000;
        private static readonly char[] _achInvalidFileName = "<>:\"/\\|?*".ToCharArray();

        /// <summary>
        /// Opens the file for reading and writing, creating it when missing; others may read it
        /// but not write it while the stream is open.
        /// </summary>
        public static FileStream CreateCopyFile(string strPath)
        {
            return new FileStream(strPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read, CopyBufferSize);
        }

        /// <summary>
        /// Copies the whole content of the stream, from its start, to a new file at the
        /// destination (replacing any file there).
        /// </summary>
        public static void FastCopy(FileStream fileSource, string strDestPath)
        {
            fileSource.Position = 0;
            using (FileStream fileDest = new FileStream(strDestPath, FileMode.Create, FileAccess.Write, FileShare.None, CopyBufferSize))
            {
                fileSource.CopyTo(fileDest, CopyBufferSize);
                fileDest.Flush(true);
            }
        }

        /// <summary>
        /// Replaces the content of the stream with the content of the source file.
        /// </summary>
        public static void FastCopy(string strSourcePath, FileStream fileDest)
        {
            using (FileStream fileSource = new FileStream(strSourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, CopyBufferSize))
            {
                fileDest.Position = 0;
                fileSource.CopyTo(fileDest, CopyBufferSize);
                fileDest.SetLength(fileDest.Position);
                fileDest.Flush(true);
            }
        }

        /// <summary>
        /// Copies the source file to the destination, replacing any file there.
        /// </summary>
        public static void FastCopy(this string strSourcePath, string strDestPath)
        {
            using (FileStream fileSource = new FileStream(strSourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, CopyBufferSize))
                FastCopy(fileSource, strDestPath);
        }

        /// <summary>
        /// The name with every character a file name may not hold on Windows or here (control
        /// characters and &lt;&gt;:"/\|?*) replaced by the replacement text.
        /// </summary>
        public static string CleanFileName(this string strName, string strReplacement)
        {
            if (string.IsNullOrEmpty(strName))
                return strName;

            char[] achInvalidHere = Path.GetInvalidFileNameChars();
            StringBuilder sb = new StringBuilder(strName.Length);
            foreach (char ch in strName)
            {
                if (char.IsControl(ch) || System.Array.IndexOf(_achInvalidFileName, ch) >= 0 || System.Array.IndexOf(achInvalidHere, ch) >= 0)
                    sb.Append(strReplacement);
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}

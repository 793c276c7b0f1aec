using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.IO.Bulk
{
    /// <summary>
    /// Walks a folder for the entries whose names match a pattern
    /// </summary>
    public class DirectoryIterator
    {
        #region Nested Types

        /// <summary>
        /// Kind of entry to return
        /// </summary>
        public enum FileType
        {
            File,
            Files = File,
            FileOnly = File
        }

        /// <summary>
        /// One entry found
        /// </summary>
        public class Iteration
        {
            /// <summary>
            /// Full path of the entry
            /// </summary>
            public string Name { get; internal set; }
        }

        #endregion

        #region Execute

        /// <summary>
        /// Find the entries of the given kind below the root folder whose names match the pattern
        /// ('*' and '?' wildcards), looking into sub-folders when recursive is set; folders that
        /// cannot be read are skipped
        /// </summary>
        public IEnumerable<Iteration> Execute(string strRootPath, FileType fileType, string strPattern, bool bRecursive)
        {
            EnumerationOptions eoOptions = new()
            {
                RecurseSubdirectories = bRecursive,
                IgnoreInaccessible = true
            };

            foreach (string strPath in Directory.EnumerateFiles(strRootPath, strPattern, eoOptions))
            {
                yield return new Iteration { Name = strPath };
            }
        }

        #endregion
    }
}

/*
 * Feeds one file to the parser. When the file's header marks it as compressed, it is opened as a
 * ZIP archive and each non-empty entry is parsed in turn. Name and OffsetPath follow the entry
 * being parsed, so an entry's links are filed under the directory offset, the archive's name and
 * the entry's folder inside the archive. A file reached through SourceTextDirectory takes its
 * offset from that directory and leaves closing the parser to it; a standalone file closes the
 * parser itself.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceTextFile : SourceText
    {
        /// <summary>
        /// Null for a standalone file.
        /// </summary>
        private readonly SourceTextDirectory _sourceTextDirectory;
        private readonly string _strPath;
        /// <summary>
        /// Folder part and file name of the current archive entry; both stay empty for a plain
        /// file.
        /// </summary>
        private string _strArchivePath = string.Empty;
        private string _strArchiveFile = string.Empty;

        public SourceTextFile(IParserText parserText, string strPath)
            : base(parserText)
        {
            _sourceTextDirectory = null;
            _strPath = strPath;
        }

        internal SourceTextFile(IParserText parserText, SourceTextDirectory sourceTextDirectory, string strPath)
            : base(parserText)
        {
            _sourceTextDirectory = sourceTextDirectory;
            _strPath = strPath;
        }

        public override string Name
        {
            get
            {
                // Example: while the entry "sub/links.html" of "x.zip" is parsed, Name is
                // "links.html"; for a plain file it is the file name of _strPath.
                if (string.IsNullOrEmpty(_strArchiveFile))
                {
                    return Path.GetFileName(_strPath);
                }
                else
                {
                    return _strArchiveFile;
                }
            }
        }

        /// <summary>
        /// Joins the directory offset, the archive file name and the entry's folder inside the
        /// archive. Example: "a", "x.zip" and "sub/" give "a/x.zip/sub/" (with the platform separator).
        /// </summary>
        public override string OffsetPath
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                if (_sourceTextDirectory != null)
                {
                    sb.Append(_sourceTextDirectory.OffsetPath);
                }

                // An entry at the archive root has an empty folder part, so its links get only the
                // directory offset.
                if (!string.IsNullOrEmpty(_strArchivePath))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(Path.DirectorySeparatorChar);
                    }

                    sb.Append(Path.GetFileName(_strPath));
                    sb.Append(Path.DirectorySeparatorChar);
                    sb.Append(_strArchivePath);
                }

                return sb.ToString();
            }
        }
        protected internal override void OnStartImport(IMonitor monitor)
        {
        }

        protected internal override void OnProcess(IMonitor monitor)
        {
            // Any failure to open, read or parse the file is swallowed below, so Process returns
            // normally to a directory walk.
            try
            {
                // FileShare.Read lets other readers keep the file open during the import.
                using (FileStream fs = new FileStream(_strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (IsFileZIP(fs))
                    {
                        ProcessArchive(monitor, fs, true);
                    }
                    else
                    {
                        ProessFile(monitor, fs);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        protected internal override void OnFinishedImport(IMonitor monitor)
        {
            if (_sourceTextDirectory == null)
            {
                this.Parser.Close();
            }
        }

        private bool IsFileZIP(FileStream fileStream)
        {
            // Up to 30 header bytes are read, and a shorter file leaves the rest zero. The stream
            // is then rewound so the parser or ZipArchive reads from the start.
            byte[] abSignature = new byte[30];

            fileStream.Read(abSignature, 0, abSignature.Length);
            fileStream.Seek(0, SeekOrigin.Begin);

            // A non-null result from the compressed-only header check is treated as a ZIP archive.
            return MIMETypeHelper.FromFileHeaderCompressedOnly(abSignature) != null;
        }

        private void ProessFile(IMonitor monitor, FileStream fileStream)
        {
            using (StreamReader sr = new StreamReader(fileStream))
            {
                this.Parser.ParseText(monitor, this, sr);
            }
        }

        private void ProcessArchive(IMonitor monitor, FileStream fileStream, bool bUsePath)
        {
            using (ZipArchive za = new ZipArchive(fileStream, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry zae in za.Entries)
                {
                    // Entries of length 0, which include folder entries, are skipped.
                    if (zae.Length > 0)
                    {
                        if (bUsePath)
                        {
                            // Example: FullName "sub/links.html" with Name "links.html" gives
                            // "sub/".
                            _strArchivePath = zae.FullName.Substring(0, zae.FullName.Length - zae.Name.Length);
                            _strArchiveFile = zae.Name;
                        }

                        // The archive fields were set just above, so Name and OffsetPath already
                        // describe this entry when ParseText reads them.
                        using (StreamReader sr = new StreamReader(zae.Open()))
                        {
                            this.Parser.ParseText(monitor, this, sr);
                        }
                    }
                }
            }
        }
    }
}

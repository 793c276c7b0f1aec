/*
 * Imports every file in a directory, and optionally in its subdirectories, by running a
 * SourceTextFile for each file with the same parser. The file sources read OffsetPath from this
 * directory source, which holds the path of the directory being walked relative to the starting
 * one. The parser is closed once, after the whole walk.
 */
using System.IO;

using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceTextDirectory : SourceText
    {
        private readonly string _strDirectoryPath;
        private readonly bool _bRecurse;
        /// <summary>
        /// Relative path of the directory whose files are being processed; empty for the starting
        /// directory. Example: when the walk starts at "C:\in", the files of "C:\in\a\b" see "a\b"
        /// (with the platform separator).
        /// </summary>
        private string _strOffsetPath = string.Empty;

        public SourceTextDirectory(IParserText parserText, string strPathImport, bool bRecurse)
            : base(parserText)
        {
            _strDirectoryPath = strPathImport;
            _bRecurse = bRecurse;
        }

        public override string OffsetPath
        {
            get { return _strOffsetPath; }
        }

        protected internal override void OnStartImport(IMonitor monitor)
        {
        }

        protected internal override void OnProcess(IMonitor monitor)
        {
            ProcessDirectory(monitor, _strDirectoryPath, string.Empty);
        }

        protected internal override void OnFinishedImport(IMonitor monitor)
        {
            this.Parser.Close();
        }

        private void ProcessDirectory(IMonitor monitor, string strDirectoryPath, string strRootPath)
        {
            try
            {
                // Any exception, such as a missing or unreadable directory, ends the walk of this
                // directory and is swallowed below, so the caller goes on with the next sibling.
                string[] astrFilePaths = Directory.GetFiles(strDirectoryPath);
                string strSubFolder;

                // Files are handled before subdirectories because _strOffsetPath only changes on
                // entering a subfolder; at this point it still names strDirectoryPath.
                for (int intCount = 0; (intCount < astrFilePaths.Length) && monitor.Running; intCount++)
                {
                    // The internal constructor links the file to this source, so the file takes
                    // OffsetPath from here and leaves closing the parser to OnFinishedImport.
                    SourceTextFile fileSrc = new SourceTextFile(this.Parser, this, astrFilePaths[intCount]);
                    fileSrc.Process(monitor);
                }

                if (_bRecurse)
                {
                    astrFilePaths = Directory.GetDirectories(strDirectoryPath);

                    for (int intCount = 0; (intCount < astrFilePaths.Length) && monitor.Running; intCount++)
                    {
                        strSubFolder = astrFilePaths[intCount];

                        if (string.IsNullOrEmpty(strRootPath))
                        {
                            _strOffsetPath = Path.GetFileName(strSubFolder);
                        }
                        else
                        {
                            _strOffsetPath = strRootPath + Path.DirectorySeparatorChar + Path.GetFileName(strSubFolder);
                        }

                        ProcessDirectory(monitor, strSubFolder, _strOffsetPath);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

/*
 * Writes export text to a named file, which is opened only when Output is first read. Close
 * releases the writer and the stream and clears both, so a later Output read opens the file again.
 */
namespace Linker.Engine.Exchange.Export.Storage
{
    using System.IO;
    using System.Text;

    public class LinkStorageTextFile : LinkStorageText
    {

#region publics
        public LinkStorageTextFile( string strFileName ) => _strFileName = strFileName;

        protected internal override void Close()
        {
            if (null != _trOutput)
            {
                // Closing the writer first flushes its buffered text before the stream is closed.
                _trOutput.Close();
                _trOutput = null;
            }

            if (null != _stmFile)
            {
                _stmFile.Close();
                _stmFile = null;
            }
        }

        protected internal override TextWriter Output
        {
            get
            {
                if (null == _trOutput)
                {
                    // FileMode.Create overwrites any existing file, and FileShare.Read lets other
                    // readers open it while it is being written.
                    _stmFile = new FileStream(_strFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                    _trOutput = new StreamWriter(_stmFile, Encoding.UTF8);
                }

                return _trOutput;
            }
        }
#endregion

#region privates
        private readonly string _strFileName;
        private Stream _stmFile;
        private TextWriter _trOutput;
#endregion

    }
}

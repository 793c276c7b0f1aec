using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace WelmeLio.Core.Architecture.Logging.Direct
{
    /// <summary>
    /// A log file in a folder, named after the program, that lines are added to
    /// </summary>
    public class LogFile
    {
        #region Fields

        private StreamWriter _swLog;

        #endregion

        #region Constructor

        /// <summary>
        /// Open the program's log file in the folder, creating both as needed
        /// </summary>
        public LogFile(string strFolder)
        {
            Directory.CreateDirectory(strFolder);

            string strName = Assembly.GetEntryAssembly()?.GetName().Name ?? "Application";
            _swLog = new StreamWriter(Path.Combine(strFolder, strName + ".log"), true, Encoding.UTF8) { AutoFlush = true };
            WriteLine($"--- {DateTime.Now:yyyy-MM-dd HH:mm:ss} log opened by {strName} ({Environment.ProcessId})");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add a line to the log; lines added after Close are dropped
        /// </summary>
        public void WriteLine(string strLine)
        {
            lock (this)
            {
                _swLog?.WriteLine(strLine);
            }
        }

        /// <summary>
        /// Close the log file
        /// </summary>
        public void Close()
        {
            WriteLine($"--- {DateTime.Now:yyyy-MM-dd HH:mm:ss} log closed");
            lock (this)
            {
                _swLog?.Dispose();
                _swLog = null;
            }
        }

        #endregion
    }
}

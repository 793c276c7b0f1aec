using System;

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// Hands each log message on to every sink
    /// </summary>
    public class LogOutput
    {
        #region Fields

        private readonly LogSinkCollection _lscSinks = new LogSinkCollection();

        #endregion

        #region Properties

        /// <summary>
        /// The sinks the messages go to
        /// </summary>
        public LogSinkCollection Sinks
        {
            get { return _lscSinks; }
        }

        #endregion

        #region Write

        /// <summary>
        /// Write a message to every sink
        /// </summary>
        public void Write(MessageType messageType, string strMessage, string strCategory, string strSource, Exception error)
        {
            foreach (ILogSink sink in _lscSinks.ToArray())
            {
                sink.Write(messageType, strMessage, strCategory, strSource, error);
            }
        }

        #endregion
    }
}

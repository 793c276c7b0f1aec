using System;

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// A place log messages are written to
    /// </summary>
    public interface ILogSink
    {
        /// <summary>
        /// Write a message
        /// </summary>
        void Write(MessageType messageType, string strMessage, string strCategory, string strSource, Exception error);
    }
}

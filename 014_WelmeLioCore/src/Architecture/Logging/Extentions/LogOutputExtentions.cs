using System;

namespace WelmeLio.Core.Architecture.Logging.Extentions
{
    /// <summary>
    /// Short forms for writing information and errors to a log output
    /// </summary>
    public static class LogOutputExtentions
    {
        #region Information

        /// <summary>
        /// Write information
        /// </summary>
        public static void WriteInformation(this LogOutput output, string strMessage)
        {
            output.Write(MessageType.Information, strMessage, null, null, null);
        }

        /// <summary>
        /// Write information from a source
        /// </summary>
        public static void WriteInformation(this LogOutput output, string strMessage, string strSource)
        {
            output.Write(MessageType.Information, strMessage, null, strSource, null);
        }

        /// <summary>
        /// Write information of a category from a source
        /// </summary>
        public static void WriteInformation(this LogOutput output, string strMessage, string strCategory, string strSource)
        {
            output.Write(MessageType.Information, strMessage, strCategory, strSource, null);
        }

        #endregion

        #region Errors

        /// <summary>
        /// Write an error with its exception
        /// </summary>
        public static void WriteError(this LogOutput output, string strMessage, Exception error)
        {
            output.Write(MessageType.Error, strMessage, null, null, error);
        }

        /// <summary>
        /// Write an error from a source
        /// </summary>
        public static void WriteError(this LogOutput output, string strMessage, string strSource)
        {
            output.Write(MessageType.Error, strMessage, null, strSource, null);
        }

        /// <summary>
        /// Write an error from a source with its exception
        /// </summary>
        public static void WriteError(this LogOutput output, string strMessage, string strSource, Exception error)
        {
            output.Write(MessageType.Error, strMessage, null, strSource, error);
        }

        #endregion
    }
}

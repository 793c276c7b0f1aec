/*
 * Filters log messages by a minimum kind and appends each kept one to a shared LogFile as a single
 * formatted line. The line holds the local time to the millisecond, the kind, the source in
 * brackets and the category in parentheses when given, then the message. It can also add the
 * calling method, found by walking the stack, and the exception text on following lines.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    /// <summary>
    /// Writes the messages of at least a given kind to a log file
    /// </summary>
    public class LogFileSink : ILogSink
    {
        #region Fields

        private readonly MessageType _mtLevel;
        private readonly AdditionalInfo _aiInfo;
        private readonly LogFile _lfFile;

        #endregion

        #region Constructor

        /// <summary>
        /// Sink writing messages of the level and above, with the additional detail, to the file
        /// </summary>
        public LogFileSink(MessageType level, AdditionalInfo info, LogFile file)
        {
            _mtLevel = level;
            _aiInfo = info;
            _lfFile = file;
        }

        #endregion

        #region ILogSink

        /// <summary>
        /// Write a message to the file
        /// </summary>
        public void Write(MessageType messageType, string strMessage, string strCategory, string strSource, Exception error)
        {
            // MessageType runs Optional, Information, Error; with level Information, Optional
            // messages return here while Information and Error are written.
            if (messageType < _mtLevel)
            {
                return;
            }

            StringBuilder sbLine = new StringBuilder();
            sbLine.Append($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {messageType}");
            if (!string.IsNullOrEmpty(strSource))
            {
                sbLine.Append($" [{strSource}]");
            }
            if (!string.IsNullOrEmpty(strCategory))
            {
                sbLine.Append($" ({strCategory})");
            }
            sbLine.Append(": ").Append(strMessage);
            // The stack is walked once per written message, not once per sink setup.
            if (_aiInfo == AdditionalInfo.Method)
            {
                MethodBase method = FindCaller();
                if (method != null)
                {
                    sbLine.Append($" <{method.DeclaringType?.FullName}.{method.Name}>");
                }
            }
            if (error != null)
            {
                // The exception's text, stack included when it has one, starts on a new line, so
                // one entry can span several lines.
                sbLine.AppendLine().Append(error);
            }

            // LogFile locks each write and drops lines after its Close, so sinks sharing a file do
            // not interleave.
            _lfFile.WriteLine(sbLine.ToString());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The first method on the stack outside the logging code
        /// </summary>
        private static MethodBase FindCaller()
        {
            // Frames from LogOutput, its extensions and this sink share the skipped namespace
            // prefix; null when no frame outside it has a method.
            foreach (StackFrame frame in new StackTrace().GetFrames())
            {
                MethodBase method = frame.GetMethod();
                string strNamespace = method?.DeclaringType?.Namespace ?? string.Empty;
                if (method != null && !strNamespace.StartsWith("WelmeLio.Core.Architecture.Logging"))
                {
                    return method;
                }
            }
            return null;
        }

        #endregion
    }
}

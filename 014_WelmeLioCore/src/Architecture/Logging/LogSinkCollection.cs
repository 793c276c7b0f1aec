using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// The sinks of a log output
    /// </summary>
    public class LogSinkCollection
    {
        #region Fields

        private readonly List<ILogSink> _lstSinks = new List<ILogSink>();

        #endregion

        #region Methods

        /// <summary>
        /// Add a sink
        /// </summary>
        public void Add(ILogSink sink)
        {
            lock (_lstSinks)
            {
                _lstSinks.Add(sink);
            }
        }

        /// <summary>
        /// Remove every sink, disposing those that are disposable when asked
        /// </summary>
        public void Clear(bool bDisposeSinks)
        {
            ILogSink[] sinks = ToArray();
            lock (_lstSinks)
            {
                _lstSinks.Clear();
            }

            if (bDisposeSinks)
            {
                foreach (ILogSink sink in sinks)
                {
                    (sink as IDisposable)?.Dispose();
                }
            }
        }

        internal ILogSink[] ToArray()
        {
            lock (_lstSinks)
            {
                return _lstSinks.ToArray();
            }
        }

        #endregion
    }
}

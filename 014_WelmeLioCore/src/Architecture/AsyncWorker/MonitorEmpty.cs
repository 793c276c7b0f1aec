using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>
    /// Monitor for work run directly on the caller's thread: always running, and status and
    /// progress reports go nowhere.
    /// </summary>
    public class MonitorEmpty : IMonitor
    {
        /// <summary>
        /// Always true: nothing can cancel direct work.
        /// </summary>
        public bool Running
        {
            get { return true; }
        }

        /// <summary>
        /// Ignored: nobody watches direct work.
        /// </summary>
        public void SetMessageTemplate(string strTemplate)
        {
        }

        /// <summary>
        /// Ignored: nobody watches direct work.
        /// </summary>
        public void Initialise(string strMessage)
        {
        }

        /// <summary>
        /// Ignored: nobody watches direct work.
        /// </summary>
        public void Initialise(string strMessage, int intTotal)
        {
        }

        /// <summary>
        /// Ignored: nobody watches direct work.
        /// </summary>
        public void UpdateProgress(int intPosition)
        {
        }
    }
}

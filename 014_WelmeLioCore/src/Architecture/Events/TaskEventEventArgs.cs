using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Events
{
    /// <summary>
    /// A background job starting or completed, told by its tracker
    /// </summary>
    public class TaskEventEventArgs : System.EventArgs
    {
        #region Fields

        private readonly ITracker _trackerJob;

        #endregion

        #region Constructors

        /// <summary>
        /// The event of the job tracked by trackerJob
        /// </summary>
        public TaskEventEventArgs(ITracker trackerJob)
        {
            _trackerJob = trackerJob;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The tracker of the job
        /// </summary>
        public ITracker Tracker
        {
            get { return _trackerJob; }
        }

        #endregion
    }
}

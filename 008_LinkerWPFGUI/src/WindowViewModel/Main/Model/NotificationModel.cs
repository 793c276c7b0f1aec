using System;
using System.Collections.ObjectModel;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.Collections;

namespace Linker.WPFGUI.WindowViewModel.Main.Model {
    /// <summary>
    /// Notification model stored in the user session
    /// </summary>
    public class NotificationModel:NotificationObject {
        #region Class Variables
        /// <summary>
        /// Wrapper for array of messages
        /// </summary>
        private readonly ObservableCollection<MessageModel> _messageCollection = new ObservableCollection<MessageModel>();
        /// <summary>
        /// Wrapper for array of tasks
        /// </summary>
        private readonly ObservableCollection<TrackerModel> _trackerCollection = new ObservableCollection<TrackerModel>();

        /// <summary>
        /// Age of the oldest unfinished or failed task seen during the last PurgeOldTasks; null
        /// when none remain.
        /// </summary>
        private int? _oldestTask;
        #endregion
        #region Constructor
        /// <summary>
        /// Creates a instance of this class
        /// </summary>
        internal NotificationModel() { }
        #endregion
        #region Public Properties
        /// <summary>
        /// Get the collection of messages currently awaiting display
        /// </summary>
        public ObservableCollection<MessageModel> Messages { get => _messageCollection; }
        /// <summary>
        /// Get the collection of tasks to display
        /// </summary>
        public ObservableCollection<TrackerModel> Trackers { get => _trackerCollection; }

        /// <summary>
        /// Should the notifications be shown
        /// </summary>
        public bool ShowNotifications {
            // Pending messages always show the panel. Tasks alone show it only once the oldest has
            // run past 350, so brief tasks never flash the panel.
            get {
                //do we have any pending messages, always show those
                if(_messageCollection.Count > 0)
                    return true;

                //do we have any active tasks show the task manager
                if(_trackerCollection.Count == 0)
                    return false;

                //do we have an active long running task show the task manager
                if(!_oldestTask.HasValue)
                    return false;
                return _oldestTask.Value > 350;
            }
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Remove expired messages from the queue
        /// </summary>
        public void PurgeOldMessages(int intOldAge) {
            // The index advances only when nothing was removed, so the next element is not skipped
            // after RemoveAt.
            for(int i = 0; i < _messageCollection.Count;) {
                if(_messageCollection[i].AgeMillSeconds > intOldAge)
                    _messageCollection.RemoveAt(i);
                else
                    i++;
            }
        }

        /// <summary>
        /// Removes completed tasks that succeeded or have expired, refreshes the rest and records the oldest task age
        /// </summary>
        /// <returns>True if the task collection changed</returns>
        public bool PurgeOldTasks(int intOldAge) {
            int intStartCount = _trackerCollection.Count;
            _oldestTask = null;
            for(int i = 0; i < _trackerCollection.Count;) {
                ITracker tracker = _trackerCollection[i].Tracker;
                // Successful tasks are removed at once; failed or cancelled tasks stay visible
                // until older than intOldAge.
                if(tracker.IsCompleted() && (tracker.IsSucessful() || tracker.Age > intOldAge)) {
                    _trackerCollection.RemoveAt(i);
                    continue;
                }
                _trackerCollection[i].CheckChanged();
                // A task aged 0 never sets the value, because the comparison starts from 0.
                if(_oldestTask.GetValueOrDefault(0) < tracker.Age)
                    _oldestTask = tracker.Age;
                i++;
            }
            // Returns a change only when the count differs; refreshing surviving tasks does not
            // count.
            return intStartCount != _trackerCollection.Count;
        }
        #endregion
    }

    public class TrackerModel : NotificationObject {

        #region Class Variables
        private readonly ITracker _trackerWrapped;
        private DateTime? _dtLastChange;

        #endregion
        #region Constructor
        /// <summary>
        /// Creates an instance of this object
        /// </summary>
        /// <param name="tModel">Model for source data</param>
        internal TrackerModel(ITracker tModel) {
            _trackerWrapped = tModel;
            // Snapshot of the tracker's change time; CheckChanged compares against it to avoid
            // raising on every poll.
            _dtLastChange = _trackerWrapped.LastChange;
        }
        #endregion 

        #region Public Properties 
        /// <summary>
        /// Gets the underlying tracker model
        /// </summary>
        public ITracker Tracker => _trackerWrapped;
        /// <summary>
        /// Gets the current status
        /// </summary>
        public Status Status {
            get => _trackerWrapped.Status;
        }
        /// <summary>
        /// Gets the current task progress, not including localized messages
        /// </summary>
        public string Message {
            get => _trackerWrapped.GetStatusMessage();
        }


        /// <summary>
        /// Reports zero while progress is hidden, so the view never receives a position past the
        /// size.
        /// </summary>
        public int TaskPosition {
            get => ProgressVisible ? _trackerWrapped.TaskPosition : 0;
        }
        public int TaskSize {
            get => ProgressVisible ? _trackerWrapped.TaskSize : 0;
        }
        public bool ProgressVisible {
            // Hidden when the size is unknown or zero, or when the position has overrun the size.
            get => _trackerWrapped.TaskSize > 0 && _trackerWrapped.TaskPosition <= _trackerWrapped.TaskSize;
        }
        #endregion 
        #region Helpers
        /// <summary>
        /// Checks to see if properties have changed and if so update view
        /// </summary>
        internal bool CheckChanged() {
            // All displayed properties derive from the tracker, so one change stamp triggers
            // notifications for all of them.
            if(_dtLastChange!=_trackerWrapped.LastChange) {
                _dtLastChange=_trackerWrapped.LastChange;
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(Message));
                RaisePropertyChanged(nameof(ProgressVisible));
                RaisePropertyChanged(nameof(TaskPosition));
                RaisePropertyChanged(nameof(TaskSize));
                return true;
            }
            return false;
        }
        #endregion
    }

    public class MessageModel : NotificationObject {

        #region Class Variables
        private readonly string _messageDisplay;
        private readonly DateTime _dtCreated;
        #endregion
        #region Constructor
        /// <summary>
        /// Creates an instance of this object
        /// </summary>
        /// <param name="tModel">Model for source data</param>
        internal MessageModel(string tModel) {
            _messageDisplay = tModel;
            _dtCreated = DateTime.Now;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the message to display
        /// </summary>
        public string Message => _messageDisplay;
        /// <summary>
        /// Gets this messages age
        /// </summary>
        public int AgeMillSeconds => (int)(DateTime.Now - _dtCreated).TotalMilliseconds;
        #endregion
    }
}

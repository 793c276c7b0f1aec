using Linker.Engine.AsyncOperation.OnlineCheck;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using System;
using System.Collections.ObjectModel;

namespace Linker.WPFGUI.WindowViewModel.Main.Model
{
    /// <summary>
    /// Wrapper for a simple bool object of activity percentage
    /// </summary>
    public class ThreadActivityCollection : ObservableCollection<bool> {
        #region Class Variables
        private LinkCheckManager _linkCheckManager;
        private int _intLastCheckCount = 0;
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets or sets the link check manager for this
        /// </summary>
        public LinkCheckManager LinkCheckManager {
            get => _linkCheckManager;
            set {
                // Setting null empties the collection so no stale thread indicators remain, and
                // CheckCount falls to zero.
                if(!Equals(_linkCheckManager, value)) {
                    _linkCheckManager=value;
                    if(_linkCheckManager != null)
                        RefreshStatus();
                    else {
                        Clear();
                        // CheckCount is computed from the manager, so its notification must be
                        // raised by hand.
                        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(CheckCount)));
                    }
                }
            }
        }
        /// <summary>
        /// Gets the number of checks that the link manager has left
        /// </summary>
        public int CheckCount => _linkCheckManager!=null?_intLastCheckCount:0;
        #endregion
        #region Public Functions
        /// <summary>
        /// Performs a data refresh
        /// </summary>
        public void RefreshStatus() {
            if(_linkCheckManager==null)
                return;
            // One bool per executor thread slot, true while that slot holds a task.
            int availableThreads =  _linkCheckManager.Executor.AvailableThreads;
            //Check to see how many threads we can have
            if(availableThreads!=Count)
                RefreshContent(availableThreads);

            //Get how many threads are currently bound
            int intBoundThreadCount = _linkCheckManager.Executor.Count;
            //Loop thought the number that we know because we might of resize the array
            for(int i = 0;i<Count;i++) {
                ISiteFetchTask boundTask = null;
                // Slots past the bound thread count show as idle.
                if(i<intBoundThreadCount) {
                    try {
                        // The executor can resize on another thread between reading Count and
                        // indexing.
                        boundTask=_linkCheckManager.Executor[i].CurrentTask;
                    }
                    catch(Exception) {
                        //We are being resized, stop getting info and try again next time
                        break;
                    }
                }
                this[i] = boundTask != null;
            }
            //Check to see if we need an update on the last running count
            if(_intLastCheckCount !=_linkCheckManager.TasksQueued) {
                _intLastCheckCount=_linkCheckManager.TasksQueued;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(CheckCount)));
            }
        }
        /// <summary>
        /// Resizes internal collection of the passed maximum threads
        /// </summary>
        /// <param name="intMaximumThreads">The maximum number of threads we need objects for</param>
        private void RefreshContent(int intMaximumThreads) {
            //Grow or shrink our wrapped collection to the maximum bound threadcount
            int i = 0;
            // Set to 0 if null
            intMaximumThreads = _linkCheckManager is null ? 0 : intMaximumThreads;

            //Add to collection x times
            for(; Count < intMaximumThreads; i++) {
                Add(false);
            }
            //Remove from collection starting at the end x times
            while(Count > intMaximumThreads) {
                i = Count - 1;
                RemoveAt(i);
            }
        }
        #endregion
    }
}

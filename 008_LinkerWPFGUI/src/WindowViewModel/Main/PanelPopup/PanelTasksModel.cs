/*
 * Backs a popup that lists background tasks and messages from a shared NotificationModel, with one
 * Cancel command that acts on whichever item it is given.
 */
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
namespace Linker.WPFGUI.WindowViewModel.Main.PanelPopup
{
    public class PanelTasksModel : BaseComponentViewModel, IPopupPanel
    {
        #region "Private variables"

        /// <summary>
        /// Supplied by the caller and not created here; disposal only drops the reference.
        /// </summary>
        private NotificationModel _trackerCollection = null;

        private RelayCommand _rcCancel = null;

        #endregion

        #region "Constructor"

        public PanelTasksModel(ZoneArea zoneAreaParent, NotificationModel trackerCollection)
            : base(zoneAreaParent)
        {
            _trackerCollection = trackerCollection;
        }

        #endregion

        #region "Cleanup"

        protected override void DisposeObject()
        {
            if (_trackerCollection != null)
            {
                _trackerCollection = null;
            }
            base.DisposeObject();
        }

        #endregion

        #region "Properties"

        public NotificationModel NotificationCollection
        {
            get { return _trackerCollection; }
        }

        #endregion

        #region "Command - Cancel"

        public RelayCommand CommandCancel
        {
            get
            {
                return _rcCancel ?? (_rcCancel = new RelayCommand(ActionCancel, ActionCanCancel));
            }
        }

        /// <summary>
        /// A MessageModel is removed from the collection's Messages, and a TrackerModel has its
        /// tracker cancelled. Both checks run, and a parameter of neither type does nothing.
        /// </summary>
        private void ActionCancel(object objParams)
        {
            MessageModel pMessage = objParams as MessageModel;
            if (pMessage != null)
            {
                _trackerCollection.Messages.Remove(pMessage);
            }
            TrackerModel pTracker = objParams as TrackerModel;
            if (pTracker != null)
            {
                pTracker.Tracker.Cancel();
            }
        }

        private bool ActionCanCancel(object objParams)
        {
            // Enables the command only for message or tracker items, so controls bound to other
            // items stay disabled.
            return (objParams is MessageModel) || (objParams is TrackerModel);
        }

        #endregion
    }
}

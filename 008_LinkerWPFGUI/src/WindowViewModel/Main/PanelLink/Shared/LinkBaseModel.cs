using Linker.Engine.Constant;
using Linker.Storage.Contract.Model.Composite;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared {
    /// <summary>
    /// Base  panel for all panels that display link information
    /// </summary>
    public abstract class LinkBaseModel:LinkerDocumentViewModel, Interface.ILinkPanel, IRefreshableLinks, IRefreshable {
        #region Class Variables
        /// <summary>
        /// Wrapped container for watching links on the document
        /// </summary>
        private ILinkContainer _linkContainer = null;
        #endregion 
        #region ILinkPanel Abstract
        /// <summary>
        /// Gets the type of panel
        /// </summary>
        public abstract Model.LinkPanelType PanelType { get; }
        /// <summary>
        /// Gets the preferred elements to be automatically refreshed by the main view
        /// </summary>
        public abstract DisplayElements Elements { get; }
        /// <summary>
        /// Gets the preferred refresh frequency of this panel
        /// </summary>
        public abstract int Frequency { get; }
        /// <summary>
        /// Refreshes the passed elements on this panel
        /// </summary>
        /// <param name="displayElements">The panel elements that should be refreshed</param>
        public abstract void StartRefresh(DisplayElements displayElements);
        /// <summary>
        /// Fires when links id's change
        /// </summary>
        public event EventHandler LinksIDsChanged;
        #endregion 
        /// <summary>
        /// Wrapper for the link ids selected via the container
        /// </summary>
        private readonly LinkSelection _linkSelection = new LinkSelection();

        protected LinkBaseModel(ZoneArea zoneAreaParent):base(zoneAreaParent) {

            //Watch for selection changes in the link list
            Zone.Mediator.Register<MsgSelectedLinksChanged>(this, Handler_LinkSelectionChanged);
            // The return value is discarded, so this call has no effect here.
            BaseCoreViewModel.InDesignMode();
        }

        #region Class Control
        /// <summary>
        /// Frees resources allocated by this object
        /// </summary>
        protected override void DisposeObject() {
            base.DisposeObject();
            BaseCoreViewModel.InDesignMode();
        }
        #endregion
        #region Protected Functions
        /// <summary>
        /// Checks to see if we have any links at all
        /// </summary>
        protected bool HaveLinks => _linkSelection.HaveLinks();
        /// <summary>
        /// Allows derived class to hook the change of the link ids
        /// </summary>
        protected virtual void OnSelectionChanged() { LinksIDsChanged?.Invoke(this, EventArgs.Empty); }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the link container that is feeding this panel with link data
        /// </summary>
        public ILinkContainer LinkContainer {
            get => _linkContainer;
            private set {
                if(!Equals(_linkContainer, value)) {
                    _linkContainer=value;
                    RaisePropertyChanged(nameof(LinkContainer));
                }
            }
        }
        /// <summary>
        /// Gets the wrapper for link ids selected via the container
        /// </summary>
        protected LinkSelection LinkSelection => _linkSelection;
        /// <summary>
        /// Gets if this panel will be layed out as a large panel
        /// </summary>
        public virtual bool IsLarge => false;
        #endregion 
        /// <summary>
        /// Gets the link ids from the stored query collection for this panel
        /// </summary>
        /// <returns>Link ids or null if not available</returns>
        public IEnumerable<long> GetLinkIDs() {
            // Returns null rather than an empty sequence when no container is registered.
            return _linkContainer != null ? _linkSelection.Links.Select((link) => link.PageID) : null;
        }
        /// <summary>
        /// Checks internal fields to see if they need aligned
        /// </summary>
        protected override void AlignModels() {
            base.AlignModels();
            // Picks up the container and its current selection once, because selection messages
            // only update an existing container.
            CheckLinks();
        }
        #region Helpers
        /// <summary>
        /// Updates the internal content set of our view container
        /// </summary>
        /// <param name="sender">Object that sent the message</param>
        /// <param name="msgSelectedLinks">message describing the new container set</param>
        /// <returns>True if a link container was available</returns>
        private bool Handler_LinkSelectionChanged(object sender, MsgSelectedLinksChanged msgSelectedLinks) {

            if(_linkContainer!=null) {
                // GetSelectedLinks may return null, which clears the selection; listeners are
                // notified only on a real change.
                if(_linkSelection.UpdateList(_linkContainer.GetSelectedLinks()?.Select(l => l.URL)))
                    OnSelectionChanged();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks though LinkCollectionView and watches for changes to view projector
        /// </summary>
        private void CheckLinks() {
            // The container is located through the zone registry, which can yield null, for
            // example before the list view exists.
            LinkContainer = Zone.Registery.Locate<ILinkContainer>();
            if(_linkContainer!=null) {
                _linkSelection.UpdateList(_linkContainer.GetSelectedLinks()?.Select( l=>l.URL));
                // Raised unconditionally on alignment so the derived panel always starts its first
                // fetch.
                OnSelectionChanged();
                   
            }

        }
        #endregion
    }
}

/*
 * Backs the start page, which has a filter string, an auto-open-last-file switch, the recent-files
 * list and a command that opens an external link. The auto-open switch is read from and written to
 * the user settings under "Application/LastFileAutoOpen", so its state lives in settings, not in a
 * field. The recent-files list is fetched once from the located resource service and cached. The
 * command turns its parameter into a link code through the licence layer and broadcasts a
 * MsgOpenLink through the application mediator. The refresh interfaces report nothing to refresh.
 */
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Generic;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
    public class CenterStartPageModel : BaseComponentViewModel, ICenterPanel, IRefreshableLinks
    {
        public event EventHandler LinksIDsChanged;

        private MRUFileCollection _mruFiles;
        private string _strFilter = string.Empty;
        private RelayCommand _rcNavigateExternal;

        public CenterStartPageModel(ZoneArea zoneAreaParent) : base(zoneAreaParent) { }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        public string Filter
        {
            get { return _strFilter; }
            set { SetAndNotify(ref _strFilter, value, nameof(Filter)); }
        }

        public bool AutoOpenLastFile
        {
            get { return AppFacilities.UserSettings.GetValue("Application/LastFileAutoOpen", false); }
            set
            {
                // GotoPath returns null through ?. when the setting does not exist yet, and null
                // never equals a bool, so the first set always writes and notifies, even for
                // false.
                if (!Equals(AppFacilities.UserSettings.GotoPath("Application/LastFileAutoOpen")?.GetValue<bool>(false), value))
                {
                    AppFacilities.UserSettings.SetValue("Application/LastFileAutoOpen", value);
                    RaisePropertyChanged(nameof(AutoOpenLastFile));
                }
            }
        }

        public IEnumerable<MRUFile> MRUFiles
        {
            get
            {
                // The collection is located and cached on first read only; later reads return the
                // same instance.
                if (_mruFiles == null)
                {
                    ILinkerResourceService resourceService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _mruFiles = resourceService.MRUFiles;
                }
                return _mruFiles;
            }
        }

        public RelayCommand CommandNavigateExternal
        {
            // Created once on first access; CanNavigateExternal decides whether bound controls are
            // enabled.
            get { return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal)); }
        }

        #region Implementation of IRefreshable

        void IRefreshable.StartRefresh(Engine.Constant.DisplayElements displayElements)
        {
        }

        #endregion

        #region Implementation of IRefreshableLinks

        IEnumerable<long> IRefreshableLinks.GetLinkIDs()
        {
            // Returns null rather than an empty sequence, so this panel reports no link IDs.
            return null;
        }

        Engine.Constant.DisplayElements IRefreshable.Elements => Engine.Constant.DisplayElements.None;

        /// <summary>
        /// Together with Elements = None, this tells the refresher this panel has nothing to
        /// refresh.
        /// </summary>
        int IRefreshable.Frequency => 0;

        #endregion

        #region Private Functions

        private void ActionNavigateExternal(object objParams)
        {
            // A non-string parameter becomes null through the as cast before it is translated.
            string strLink = objParams as string;
            string strCode = AppLicenses.TranslateLinkCode(strLink);
            // A MsgOpenLink is sent only when translation yields a non-empty code; otherwise the
            // click does nothing.
            if (!string.IsNullOrEmpty(strCode))
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(strCode));
        }

        private bool CanNavigateExternal(object obj)
        {
            // The command is enabled only when both a product and a primary licence are present.
            if (AppProduct == null)
                return false;
            return AppLicenses.PrimaryLicense != null;
        }

        #endregion
    }
}

/*
 * Applies the outcome of an online icon download to storage and reports which links use that icon.
 * Inside a large-update scope, an unattempted or failed download deletes the stored icon, while a
 * successful one creates or overwrites the stored image and collects the links whose site uses
 * that icon URL. For every status the site icon state of the links is then set to the reported
 * value.
 */
using Linker.Engine.Actions.Shared;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;

namespace Linker.Engine.Actions.Update.Automated
{
    internal class UpdateIconAction : IAsynAction<UpdateIconParams, UpdateIconResult>
    {
        #region Async Members

        public void Initialise(Monitor<UpdateIconParams, UpdateIconResult> monitor)
        {
            monitor.SetMessageTemplate("Icon Update: <%Status%>");
        }

        public void Execute(Monitor<UpdateIconParams, UpdateIconResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (linkerStorage.EnterLargeLinkUpdate())
                {
                    // Stays null unless the download succeeded, so the result's LinkUrls is null
                    // for every other status; states not listed in the switch neither delete nor
                    // store an icon.
                    ILinkID[] listUpdatedLinks = null;

                    switch (monitor.Parameter.Icon.IconStatus)
                    {
                        case IconOnlineState.NotAttempted:
                        case IconOnlineState.InternetFailure:
                        case IconOnlineState.AccessFailure:
                            linkerStorage.IconStorage.DeleteIcon(monitor.Parameter.Icon.IconUrl);
                            break;
                        case IconOnlineState.OnlineSucceeded:
                            OnlineIcon existingIcon = null;
                            existingIcon = linkerStorage.IconStorage.FetchIcon(monitor.Parameter.Icon.IconUrl);
                            // An existing record is reused so the update overwrites its image;
                            // otherwise a new record is created for the URL.
                            if (existingIcon == null)
                            {
                                existingIcon = new OnlineIcon(monitor.Parameter.Icon.IconUrl);
                            }

                            existingIcon.Image = monitor.Parameter.Icon.Image;

                            // Only the icon write is retried, up to four attempts, before an
                            // exception escapes.
                            RetryHelper.Execute(() => linkerStorage.IconStorage.UpdateIcon(existingIcon));

                            //Update Site image status of active links
                            var enumLinkUrls = linkerStorage
                                               .FetchSiteIconLinks(monitor.Parameter.Icon.IconUrl).ToArray();
                            // The links are materialised with ToArray so the list is still usable
                            // after the storage session closes.
                            listUpdatedLinks = enumLinkUrls;
                            break;
                    }

                    // Runs for every status, including ones the switch does not handle.
                    linkerStorage.LinkEditStorage.UpdateSiteIcon(monitor.Parameter.Icon.IconUrl,
                        monitor.Parameter.Icon.IconStatus);

                    monitor.Result = new UpdateIconResult {LinkUrls = listUpdatedLinks};
                }
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}

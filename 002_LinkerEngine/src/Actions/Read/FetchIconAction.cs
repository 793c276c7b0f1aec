/*
 * Reads one stored icon by its URL and returns that URL together with the image bytes. Execute
 * opens a storage session, looks up the icon and builds the result before the session closes.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;


namespace Linker.Engine.Actions.Read
{
    internal class FetchIconParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public string IconUrl { get; set; }
    }

    public class FetchIconResult
    {
        #region Properties

        public string IconUrl { get; set; }

        public byte[] IconData { get; set; }

        #endregion
    }

    internal class FetchIconAction : IAsynAction<FetchIconParams, FetchIconResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchIconParams, FetchIconResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Icon: <%Status%>");
        }

        public void Execute(Monitor<FetchIconParams, FetchIconResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                var iconLink = linkerStorage.IconStorage.FetchIcon(monitor.Parameter.IconUrl);
                // The requested URL is copied into the result alongside the data; IconData is null
                // when no icon is stored for that URL, because of the null-conditional access.
                monitor.Result = new FetchIconResult
                {
                    IconUrl = monitor.Parameter.IconUrl,
                    IconData = iconLink?.Image,
                };
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}

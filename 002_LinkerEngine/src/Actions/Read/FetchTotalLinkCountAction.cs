/*
 * Reads the total number of stored links in one storage session and returns it in a result object.
 * The worker calls Initialise to set the status text, then Execute; Abandon does nothing.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Read
{
    internal class FetchTotalLinkCountParams
    {
        #region Properties

        public AsyncExchangeRead Exchange { get; set; }

        #endregion
    }

    public class FetchTotalLinkCountResult
    {
        #region Properties

        /// <summary>
        /// Nullable, so a result can carry no count at all.
        /// </summary>
        public int? LinkCount { get; set; }

        #endregion
    }

    internal class FetchTotalLinkCountAction : IAsynAction<FetchTotalLinkCountParams, FetchTotalLinkCountResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchTotalLinkCountParams, FetchTotalLinkCountResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Construct Count: <%Status%>");
        }

        public void Execute(Monitor<FetchTotalLinkCountParams, FetchTotalLinkCountResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                int? total = 0;
                // LinkCount carries whatever FetchCount returns, including null if that is what
                // storage gives back.
                total = linkerStorage.LinkEditStorage.FetchCount();
                monitor.Result = new FetchTotalLinkCountResult {LinkCount = total};
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}

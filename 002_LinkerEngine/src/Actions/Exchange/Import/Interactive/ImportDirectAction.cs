/*
 * Imports an already parsed link collection into storage under a target path. Execute opens
 * storage inside a large update and sets the progress total to the collection size. It then lets
 * ImportProcessor.UpdateDataStore write the links, passing the UseSourcePath flag through, and
 * reports the count it returns.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Import;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using System.Linq;

namespace Linker.Engine.Actions.Exchange.Import.Interactive
{
    /// <summary>
    /// LinkSource must be non-null, since its Count sets the progress total.
    /// </summary>
    class ImportDirectParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public LinkExCollection LinkSource { get; set; }
        public string TargetPath { get; set; }
        public bool UseSourcePath { get; set; }
    }

    public class ImportDirectResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }

        /// <summary>
        /// Fixed at Display for every import result.
        /// </summary>
        public DisplayElements Elements
        {
            get
            {
                return DisplayElements.Display;
            }
        }
    }

    class ImportDirectAction : IAsynAction<ImportDirectParams, ImportDirectResult>
    {
        public void Initialise(Monitor<ImportDirectParams, ImportDirectResult> monitor)
        {
        }

        public void Execute(Monitor<ImportDirectParams, ImportDirectResult> monitor)
        {
            int rowsProcessed = 0;

            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                monitor.Initialise("Importing", monitor.Parameter.LinkSource.Count);

                // Null is passed for tags, so no tags are applied beyond what UpdateDataStore does
                // itself; the returned count feeds the message.
                rowsProcessed = ImportProcessor.UpdateDataStore(monitor, linkerStorage,
                       monitor.Parameter.LinkSource,
                       monitor.Parameter.TargetPath, null, monitor.Parameter.UseSourcePath);

                monitor.SetMessageTemplate("Processed");
            }

            // Built after storage is disposed, using the count captured inside the using block.
            monitor.Result = new ImportDirectResult()
            {
                Message = string.Format("{0} links imported", rowsProcessed)
            };
        }

        public void Abandon()
        {
        }
    }
}

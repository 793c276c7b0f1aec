/*
 * Reads the stored notes for a list of links and returns them in the same order as the requested
 * IDs. Execute opens one storage session, fetches every note in a single call, then sorts the list
 * with an order index built from the request. The result holds only notes that storage returned,
 * so links without a note may have no entry.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Collections.IDCollection;

namespace Linker.Engine.Actions.Read
{
    internal class FetchNotesParams
    {
        public AsyncExchangeRead Exchange { get; set; }

        public List<LinkURL> PageIDs { get; set; }
    }

    public class FetchNotesResult
    {
        #region Properties

        public List<LinkNote> Notes { get; set; }

        #endregion
    }

    internal class FetchNotesAction : IAsynAction<FetchNotesParams, FetchNotesResult>
    {
        #region Async Members

        public void Initialise(Monitor<FetchNotesParams, FetchNotesResult> monitor)
        {
            monitor.SetMessageTemplate("Fetch Link Notes: <%Status%>");
        }

        public void Execute(Monitor<FetchNotesParams, FetchNotesResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                // Sorting by this index puts the notes in the order of PageIDs, whatever order the
                // fetch returned them in.
                var orderIndex = new ItemOrderIndex<ILinkIDEquate>(monitor.Parameter.PageIDs);
                var listNotes = new List<LinkNote>(linkerStorage.LinkListNoteStorage.FetchItems(monitor.Parameter.PageIDs));
                listNotes.Sort(new ItemOrderIndexComparer<ILinkIDEquate>(orderIndex));

                monitor.Result = new FetchNotesResult {Notes = listNotes};
            }
        }

        public void Abandon()
        {
        }

        #endregion
    }
}

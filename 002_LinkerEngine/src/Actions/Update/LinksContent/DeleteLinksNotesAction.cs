/*
 * Deletes the notes stored for a list of links and logs an edit against the same links, in one
 * storage session inside a large-update scope. The result asks the link list and the notes view to
 * refresh.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using LinkID=Linker.Storage.Contract.Interface.Common.ILinkID;
using Linker.Engine.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.LinksContent
{
		internal class DeleteLinksNotesParams
		{
			public AsyncExchangeUpdate Exchange { get; set; }
			/// <summary>
			/// Must not be null; the same list feeds the delete, the log and the count in the
			/// message.
			/// </summary>
			public List<LinkURL> PageIDs { get; set; }
		}



		public class DeleteLinksNotesResult : IRefreshResult, IMessageResult
		{
			public string Message { get; set; }

			public DisplayElements Elements
			{
				get { return DisplayElements.LinkList | DisplayElements.LinkNotes; }
			}
		}



	internal class DeleteLinksNotesAction : IAsynAction<DeleteLinksNotesParams, DeleteLinksNotesResult>
		{
			/// <summary>
			/// Initialise the execution object to ready for monitoring.
			/// </summary>
			public void Initialise(Monitor<DeleteLinksNotesParams, DeleteLinksNotesResult> monitor)
			{
				monitor.SetMessageTemplate("Delete Link Notes: <%Status%>");
			}

			/// <summary>
			/// Funcion to handle the command
			/// </summary>
			public void Execute(Monitor<DeleteLinksNotesParams, DeleteLinksNotesResult> monitor)
			{
				using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
				using (storage.EnterLargeLinkUpdate())
				{
					// Notes are deleted before the log entry is written, so the log is only
					// written after the delete call has returned.
					storage.LinkListNoteStorage.DeleteItems(monitor.Parameter.PageIDs);
					storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LogType.Edit, "Notes deleted.");
					// The count is the number of links passed in, not the number that actually had
					// notes.
					monitor.Result = new DeleteLinksNotesResult { Message = string.Format("Notes removed from {0} links", monitor.Parameter.PageIDs.Count) };
				}
			}

			public void Abandon()
			{
			}
		}
}

/*
 * Saves one link note and logs the edit against that note, in one storage session inside a
 * large-update scope.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model.Composite;
using LinkID=Linker.Storage.Contract.Interface.Common.ILinkID;
using Linker.Engine.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.LinksContent
{
		internal class UpdateLinkNoteParams
		{
			public AsyncExchangeUpdate Exchange { get; set; }
			/// <summary>
			/// The note is handed to UpdateNote and to AddLog as given; nothing here checks it.
			/// </summary>
			public LinkNote LinkNote { get; set; }
		}



		public class UpdateLinkNoteResult : IRefreshResult
		{
			public bool Updated { get; set; }

			public DisplayElements Elements
			{
				get { return DisplayElements.LinkList | DisplayElements.LinkNotes; }
			}
		}



	internal class UpdateLinkNoteAction : IAsynAction<UpdateLinkNoteParams, UpdateLinkNoteResult>
		{
			/// <summary>
			/// Initialise the execution object to ready for monitoring.
			/// </summary>
			public void Initialise(Monitor<UpdateLinkNoteParams, UpdateLinkNoteResult> monitor)
			{
				monitor.SetMessageTemplate("Note Update: <%Status%>");
			}

			/// <summary>
			/// Funcion to handle the command
			/// </summary>
			public void Execute(Monitor<UpdateLinkNoteParams, UpdateLinkNoteResult> monitor)
			{
				using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
				using (storage.EnterLargeLinkUpdate())
				{
					// The note is saved before the log entry, so a failed save leaves no log.
					storage.LinkEditStorage.UpdateNote(monitor.Parameter.LinkNote);
					storage.LinkEditStorage.AddLog(monitor.Parameter.LinkNote, LogType.Edit, "Note updated");
					// Set to true only after both storage calls return; if either throws, Result
					// is never assigned.
					monitor.Result = new UpdateLinkNoteResult { Updated = true };
				}
			}

			public void Abandon()
			{
			}
		}
}

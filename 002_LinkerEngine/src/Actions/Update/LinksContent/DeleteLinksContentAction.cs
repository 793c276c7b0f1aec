/*
 * Deletes the stored reading-view content for a list of links and logs an edit against the same
 * IDs, in one storage session inside a large-update scope. The result asks the link list and the
 * content view to refresh.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using LinkID=Linker.Storage.Contract.Interface.Common.ILinkID;
using Linker.Engine.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.LinksContent
{
		internal class DeleteLinksContentParams
		{
			public AsyncExchangeUpdate Exchange { get; set; }
			/// <summary>
			/// Must not be null; the same list feeds the delete, the log and the count in the
			/// message.
			/// </summary>
			public List<ILinkIDEquate> PageIDs { get; set; }
		}



		public class DeleteLinksContentResult : IRefreshResult, IMessageResult
		{
			public string Message { get; set; }

			public DisplayElements Elements
			{
				get { return DisplayElements.LinkList | DisplayElements.LinkContent; }
			}
		}



	internal class DeleteLinksContentAction : IAsynAction<DeleteLinksContentParams, DeleteLinksContentResult>
		{
			/// <summary>
			/// Initialise the execution object to ready for monitoring.
			/// </summary>
			public void Initialise(Monitor<DeleteLinksContentParams, DeleteLinksContentResult> monitor)
			{
				monitor.SetMessageTemplate("Delete Link Content: <%Status%>");
			}

			/// <summary>
			/// Funcion to handle the command
			/// </summary>
			public void Execute(Monitor<DeleteLinksContentParams, DeleteLinksContentResult> monitor)
			{
				using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
				using (storage.EnterLargeLinkUpdate())
				{
					// Content is deleted before the log entry is written, so the log is only
					// written after the delete call has returned.
					storage.LinkListContentStorage.DeleteItems(monitor.Parameter.PageIDs);
					storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LogType.Edit, "Content deleted.");
					// The count is the number of IDs passed in, not the number that actually had
					// content.
					monitor.Result = new DeleteLinksContentResult { Message = string.Format("Reading view pages removed from {0} links", monitor.Parameter.PageIDs.Count) };
				}
			}

			public void Abandon()
			{
			}
		}
}

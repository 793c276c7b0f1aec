/*
 * Clears every tag from a list of links and logs an edit against the same links, in one storage
 * session inside a large-update scope. The result asks the link list and the tags view to refresh.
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
		internal class DeleteLinksTagsParams
		{
			public AsyncExchangeUpdate Exchange { get; set; }
			/// <summary>
			/// Must not be null; the same list feeds the clear, the log and the count in the
			/// message.
			/// </summary>
			public List<LinkURL> PageIDs { get; set; }
		}



		public class DeleteLinksTagsResult : IRefreshResult, IMessageResult
		{
			public string Message { get; set; }

			public DisplayElements Elements
			{
				get { return DisplayElements.LinkList | DisplayElements.LinkTags; }
			}
		}



	internal class DeleteLinksTagsAction : IAsynAction<DeleteLinksTagsParams, DeleteLinksTagsResult>
		{
			/// <summary>
			/// Initialise the execution object to ready for monitoring.
			/// </summary>
			public void Initialise(Monitor<DeleteLinksTagsParams, DeleteLinksTagsResult> monitor)
			{
				monitor.SetMessageTemplate("Delete Link Tags: <%Status%>");
			}

			/// <summary>
			/// Funcion to handle the command
			/// </summary>
			public void Execute(Monitor<DeleteLinksTagsParams, DeleteLinksTagsResult> monitor)
			{
				using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
				using (storage.EnterLargeLinkUpdate())
				{
					// ClearTags takes no tag argument, so every tag is removed from each listed
					// link, unlike the per-tag ClearTag used by the tag update action.
					storage.LinkListTagStorage.ClearTags(monitor.Parameter.PageIDs);
					storage.LinkEditStorage.AddLog(monitor.Parameter.PageIDs, LogType.Edit, "Tags cleared.");
					// The count is the number of links passed in.
					monitor.Result = new DeleteLinksTagsResult { Message = string.Format("Tags from {0} links", monitor.Parameter.PageIDs.Count) };
				}
			}

			public void Abandon()
			{
			}
		}
}

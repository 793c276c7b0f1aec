/*
 * Sets or clears each given tag on a list of links, logging one edit per tag against the same
 * links. All of this runs in one storage session inside a large-update scope.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using LinkID=Linker.Storage.Contract.Interface.Common.ILinkID;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Engine.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.LinksContent
{
	internal class UpdateLinkTagsParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<LinkURL> Links { get; set; }
		public List<Linker.Storage.Contract.Model.Tag> Tags { get; set; }
		/// <summary>
		/// True sets every listed tag, false clears every listed tag; one call never mixes the two.
		/// </summary>
		public bool Set { get; set; }
	}



	public class UpdateLinkTagsResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.LinkList | DisplayElements.LinkTags; }
		}
	}



	internal class UpdateLinkTagsAction : IAsynAction<UpdateLinkTagsParams, UpdateLinkTagsResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<UpdateLinkTagsParams, UpdateLinkTagsResult> monitor)
		{
			monitor.SetMessageTemplate("Link Tag Update: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<UpdateLinkTagsParams, UpdateLinkTagsResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				// With N tags this makes N storage calls and N log calls, each covering the whole
				// link list; an empty Tags list changes nothing.
				foreach (var tag in monitor.Parameter.Tags)
				{
					if (monitor.Parameter.Set)
					{
						storage.LinkListTagStorage.SetTag(monitor.Parameter.Links, tag.ID);
						storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Edit, "Tag set " + tag.Name + ".");
					}
					else
					{
						storage.LinkListTagStorage.ClearTag(monitor.Parameter.Links, tag.ID);
						storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Edit, "Tag removed " + tag.Name + ".");
					}
				}

				// The message names only the link count and the direction, so it reads "tagged"
				// even when Tags was empty.
				monitor.Result = new UpdateLinkTagsResult
					                {
						                Message = string.Format("{0} links {1}", monitor.Parameter.Links.Count, monitor.Parameter.Set ? "tagged" : "un-tagged")
					                };
			}
		}

		public void Abandon()
		{
		}
	}
}

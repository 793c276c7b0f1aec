/*
 * Sets or removes the page rating or the site rating on a list of links, then logs the change
 * against the same links. Page chooses which rating is written, and a null Rating means removal;
 * both choices shape the log text and the result message.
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
	internal class UpdateLinkRatingParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<LinkURL> Links { get; set; }
		/// <summary>
		/// True writes the page rating, false writes the site rating.
		/// </summary>
		public bool Page { get; set; }
		/// <summary>
		/// Null removes the rating; any value is passed on unchecked.
		/// </summary>
		public int? Rating { get; set; }
	}



	public class UpdateLinkRatingResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.LinkList | DisplayElements.LinkView; }
		}
	}



	internal class UpdateLinkRatingAction : IAsynAction<UpdateLinkRatingParams, UpdateLinkRatingResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<UpdateLinkRatingParams, UpdateLinkRatingResult> monitor)
		{
			monitor.SetMessageTemplate("Link Rating Update: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<UpdateLinkRatingParams, UpdateLinkRatingResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				string ratingText;
				// Example: Page false, Rating 4 and three links give the log "Site rating updated
				// to 4." and the message "3 links Site rating set".
				if (monitor.Parameter.Page)
				{
					storage.LinkEditStorage.UpdateLinkPageRating(monitor.Parameter.Links, monitor.Parameter.Rating);
					ratingText = "Page";
				}
				else
				{
					storage.LinkEditStorage.UpdateLinkSiteRating(monitor.Parameter.Links, monitor.Parameter.Rating);
					ratingText = "Site";
				}

				// Tests the parameter itself, not anything returned by storage, so the log follows
				// the request.
				if (!monitor.Parameter.Rating.HasValue)
					storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Edit, ratingText + " rating removed.");
				else
					storage.LinkEditStorage.AddLog(monitor.Parameter.Links, LogType.Edit, string.Format("{0} rating updated to {1}.", ratingText, monitor.Parameter.Rating));

				monitor.Result = new UpdateLinkRatingResult
						                {
							                Message = string.Format("{0} links {1} rating {2}", monitor.Parameter.Links.Count, ratingText, monitor.Parameter.Rating.HasValue ? "set" : "removed")
						                };
			}
		}

		public void Abandon()
		{
		}
	}
}

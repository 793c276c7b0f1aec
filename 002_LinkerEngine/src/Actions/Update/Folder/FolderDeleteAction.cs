/*
 * Deletes a list of folders in one storage session, then marks the links of those folders as
 * modified and runs the orphaned-folder cleanup. Both later steps run after every deletion, so
 * they see the tree without the removed folders.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Engine.Constant;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Folder
{
	using Model = Linker.Storage.Contract.Model;
	internal class FolderDeleteParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		/// <summary>
		/// Must not be null, since Execute enumerates it; an empty list deletes nothing and reports
		/// "0 folders deleted".
		/// </summary>
		public List<Model.Folder> Folders { get; set; }
	}



	public class FolderDeleteResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders; }
		}
	}



	internal class FolderDeleteAction : IAsynAction<FolderDeleteParams, FolderDeleteResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<FolderDeleteParams, FolderDeleteResult> monitor)
		{
			monitor.SetMessageTemplate("Folder Delete: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<FolderDeleteParams, FolderDeleteResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				foreach (var folder in monitor.Parameter.Folders)
				{
					storage.FolderStorage.DeleteItem(folder);
				}

				// Called once with the whole list after all deletions, not once per folder.
				storage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.Folders);

				storage.CleanOrphanedFolders();

				// The count is the length of the input list, not a count returned by storage.
				monitor.Result = new FolderDeleteResult { Message = string.Format("{0} folders deleted", monitor.Parameter.Folders.Count) };
			}
		}

		public void Abandon()
		{
		}
	}
}

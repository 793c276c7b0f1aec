/*
 * Removes empty folders and then runs the orphaned-folder cleanup, both in one storage session
 * inside a large-update scope.
 */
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
	internal class FolderRemoveEmptyParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
	}



	public class FolderRemoveEmptyResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders; }
		}
	}



	internal class FolderRemoveEmptyAction : IAsynAction<FolderRemoveEmptyParams, FolderRemoveEmptyResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<FolderRemoveEmptyParams, FolderRemoveEmptyResult> monitor)
		{
			monitor.SetMessageTemplate("Folder RemoveEmpty: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<FolderRemoveEmptyParams, FolderRemoveEmptyResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				// Only the count from this call goes into the message; folders removed by
				// CleanOrphanedFolders afterwards are not counted.
				int removed = storage.RemoveEmptyFolders();

				// Called after RemoveEmptyFolders, so the cleanup works on a tree whose empty
				// folders are already gone.
				storage.CleanOrphanedFolders();

				monitor.Result = new FolderRemoveEmptyResult { Message = string.Format("{0} empty folders removed", removed) };
			}
		}

		public void Abandon()
		{
		}
	}
}

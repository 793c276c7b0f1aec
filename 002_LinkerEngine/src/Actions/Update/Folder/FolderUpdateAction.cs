/*
 * Saves one edited folder record through folder storage inside a large-update scope and reports it
 * as updated.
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
	using Model = Linker.Storage.Contract.Model;
	internal class FolderUpdateParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		/// <summary>
		/// The whole record is passed to UpdateItem as given; no field is checked or merged here.
		/// </summary>
		public Model.Folder Folder { get; set; }
	}



	/// <summary>
	/// Carries no message, so it only asks the folder display to refresh.
	/// </summary>
	public class FolderUpdateResult : IRefreshResult
	{
		/// <summary>
		/// Set to true only after UpdateItem returns; if UpdateItem throws, Result is never
		/// assigned.
		/// </summary>
		public bool Updated { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders; }
		}
	}



	internal class FolderUpdateAction : IAsynAction<FolderUpdateParams, FolderUpdateResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<FolderUpdateParams, FolderUpdateResult> monitor)
		{
			monitor.SetMessageTemplate("Folder Update: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<FolderUpdateParams, FolderUpdateResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				storage.FolderStorage.UpdateItem(monitor.Parameter.Folder);

				monitor.Result = new FolderUpdateResult { Updated = true };
			}
		}

		public void Abandon()
		{
		}
	}
}

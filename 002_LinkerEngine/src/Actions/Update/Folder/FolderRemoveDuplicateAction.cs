/*
 * Merges folders that FetchDuplicateName groups under one key: the first folder in each group
 * takes the pages and child folders of the others, which are then deleted. The whole pass repeats
 * until a pass finds nothing to merge, because moving children can create new duplicates. If two
 * duplicates each hold a child "X", both "X" folders end up under the kept folder and are merged
 * on the next pass.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using Linker.Engine.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Folder
{
	using Model = Linker.Storage.Contract.Model;
	internal class FolderRemoveDuplicateParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
	}



	public class FolderRemoveDuplicateResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders; }
		}
	}



	internal class FolderRemoveDuplicateAction : IAsynAction<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult>
	{
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult> monitor)
		{
			monitor.SetMessageTemplate("Folder RemoveDuplicate: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<FolderRemoveDuplicateParams, FolderRemoveDuplicateResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				Model.Folder folderDest;
				Model.Folder folderSrc;

				int counter = 0;
				int converted;
				do
				{
					converted = 0;
					Dictionary<string, List<Model.Folder>> folderDups = storage.FolderStorage.FetchDuplicateName();
					foreach (var duplicateFolders in folderDups)
					{
						// Groups of one are left alone; the kept folder is whichever one storage
						// lists first.
						if (duplicateFolders.Value.Count > 1)
						{
							folderDest = duplicateFolders.Value[0];
							for (int index = 1; index < duplicateFolders.Value.Count; ++index)
							{
								folderSrc = duplicateFolders.Value[index];

								storage.LinkFolderStorage.TransferPages(folderSrc.ID, folderDest.ID, true);
								storage.FolderStorage.MoveChildren(folderSrc.ID, folderDest.ID);
								storage.FolderStorage.DeleteItem(folderSrc);

								// counter totals removals across all passes for the message;
								// converted is reset each pass and ends the loop when it stays
								// zero.
								counter++;
								converted++;
							}
						}
					}
				}
				while (converted > 0);

				monitor.Result = new FolderRemoveDuplicateResult { Message = string.Format("{0} duplicate folders removed", counter) };
			}
		}

		public void Abandon()
		{
		}
	}
}

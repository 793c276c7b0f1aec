/*
 * Copies a folder's links and subfolders into a new folder, named after the source, under a
 * destination path. Execute reads the source path from a tree navigator, moves the navigator to
 * the destination plus the source name, and records that folder's ID in _copyRootID. _CopyFolder
 * then copies the links and recurses into the children, keeping the navigator's location in step
 * with the source folder it is reading. All work runs in one storage session inside a large-update
 * scope, and it stops early once the monitor is no longer running.
 */
using System;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;
using Linker.Engine.Constant;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model.Structure.Extras;

namespace Linker.Engine.Actions.Update.Folder
{
	using Model = Linker.Storage.Contract.Model;
	internal class FolderCopyParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public Model.Folder FolderCopy { get; set; }
		/// <summary>
		/// The copy is made at this path plus "/" and the source folder's name.
		/// </summary>
		public string FolderDest { get; set; }
	}



	public class FolderCopyResult : IRefreshResult, IMessageResult
	{
		public Model.Folder FolderCopy { get; set; }
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders; }
		}
	}



	internal class FolderCopyAction : IAsynAction<FolderCopyParams, FolderCopyResult>
	{
		/// <summary>
		/// Set by Execute before the walk and read at every level of _CopyFolder.
		/// </summary>
		private Guid _copyRootID;
		/// <summary>
		/// Initialise the execution object to ready for monitoring.
		/// </summary>
		public void Initialise(Monitor<FolderCopyParams, FolderCopyResult> monitor)
		{
			monitor.SetMessageTemplate("Folder Copy: <%Status%>");
		}

		/// <summary>
		/// Funcion to handle the command
		/// </summary>
		public void Execute(Monitor<FolderCopyParams, FolderCopyResult> monitor)
		{
			using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
			using (storage.EnterLargeLinkUpdate())
			{
				TreeNavigator<Guid, Model.Folder> folder = new TreeNavigator<Guid, Model.Folder>(storage.FolderStorage, Model.Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

				Model.Folder folderSrc;
				// An empty ID selects the home folder built by CreateHome instead of a stored
				// record.
				if (monitor.Parameter.FolderCopy.ID == Guid.Empty)
					folderSrc = Model.Folder.CreateHome();
				else
					folderSrc = storage.FolderStorage.GetItem(monitor.Parameter.FolderCopy.ID);

				folder.MoveTo(folderSrc.ID);
				// Holds the source folder's path, because the navigator is still on the source
				// here; it is used only in the result message.
				string destPath = folder.MakePath();

				folder.MoveTo(monitor.Parameter.FolderDest + "/" + folderSrc.Name, true);
				_copyRootID = folder.Location.ID;

				_CopyFolder(monitor, storage, folder, folderSrc);

				monitor.Result = new FolderCopyResult { FolderCopy = monitor.Parameter.FolderCopy, Message = "Folder '" + destPath + "' copied to '" + monitor.Parameter.FolderDest + "', '" + folderSrc.Name + "'" };
			}
		}
		

		public void Abandon()
		{
		}



		/// <summary>
		/// Requires the navigator to sit on the destination that matches folderSource. Links are
		/// copied first, then each child in turn; a stop between links also ends the child loop at
		/// its first check.
		/// </summary>
		private void _CopyFolder(IMonitor monitor, IWebLynxStorage linkerStorage, TreeNavigator<Guid, Model.Folder> treeNavigator, Model.Folder folderSource)
		{
			if (folderSource != null)
			{
				int counter = 0;

				Model.Folder folderDest = treeNavigator.Location;

				ILinkViewFetch linkFetch = linkerStorage.CreateLinkViewFetchFolder(folderSource, null);

				ILinkViewUpdate linkUpdate = linkerStorage.CreateLinkViewUpdateFolder(folderDest);

				foreach (var link in linkFetch.FetchAllURLs())
				{
					if (!monitor.Running)
						break;

					linkUpdate.AddLink(link);
					counter++;
				}

				counter = 0;

				foreach (var folderSrcChild in linkerStorage.FolderStorage.FetchChildren(folderSource.ID))
				{
					if (!monitor.Running)
						return;

					// A destination inside the source makes the new copy one of its children; it
					// is not copied again.
					if (folderSrcChild.ID == _copyRootID)
						continue;

					// Enter and Exit stay paired so that Location is back on this level's
					// destination after each child.
					treeNavigator.Enter(folderSrcChild.Name);
					_CopyFolder(monitor, linkerStorage, treeNavigator, folderSrcChild);
					treeNavigator.Exit();

					counter++;
				}
			}
		}

		/// <summary>
		/// Factory the navigator uses for new folders: the folder is parented to the current
		/// location and takes the navigator's current depth.
		/// </summary>
		private Model.Folder CreateFolder(TreeNavigator<Guid, Model.Folder> treeNavigator, string strName)
		{
			var folder = Model.Folder.Create(treeNavigator.Location.ID, strName);
			folder.Depth = treeNavigator.Depth;

			return folder;
		}
	}
}

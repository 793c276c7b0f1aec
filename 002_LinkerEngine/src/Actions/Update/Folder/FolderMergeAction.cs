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
	/// <summary>
	/// FolderDest is a path given as a string, and FoldersMerge lists the folders to be merged into
	/// it.
	/// </summary>
	internal class FolderMergeParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<Model.Folder> FoldersMerge { get; set; }
		public string FolderDest { get; set; }
	}



	/// <summary>
	/// Asks for a refresh of both the folder tree and the link list, since merging moves links
	/// between folders.
	/// </summary>
	public class FolderMergeResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders | DisplayElements.LinkList; }
		}
	}
}

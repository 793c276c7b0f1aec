/*
 * Holds two folder actions that follow one pattern: open storage, enter a large-update scope,
 * build a TreeNavigator rooted at the home folder, and move it to a destination path. The merge
 * action transfers the pages of each listed folder into the destination and then deletes those
 * folders, skipping any folder the navigator's path contains. The move action re-parents one
 * folder under the destination, renaming it when the name is already taken there, and then
 * rewrites the depth of every folder below it, one level at a time. Both report a message built
 * from their input.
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
using System;
using System.Linq;
using WelmeLio.Core.Data.Model.Structure.Extras;

namespace Linker.Engine.Actions.Update.Folder
{
	using Model = Linker.Storage.Contract.Model;
	internal class FolderMergeParams
	{
		public AsyncExchangeUpdate Exchange { get; set; }
		public List<Model.Folder> FoldersMerge { get; set; }
		/// <summary>
		/// Path of the merge target; MoveTo is called on it with true, and a null result skips the
		/// transfer and delete steps.
		/// </summary>
		public string FolderDest { get; set; }
	}



	public class FolderMergeResult : IRefreshResult, IMessageResult
	{
		public string Message { get; set; }

		public DisplayElements Elements
		{
			get { return DisplayElements.Folders | DisplayElements.LinkList; }
		}
	}

    /// <summary>
    /// Merges every folder in FoldersMerge, but the destination and the folders above it, into one
    /// destination folder, moving their pages across and then deleting the emptied source folders.
    /// </summary>
    class FolderMergeAction : IAsynAction<FolderMergeParams, FolderMergeResult>
    {
        public void Initialise(Monitor<FolderMergeParams, FolderMergeResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Merge: <%Status%>");
        }

        public void Execute(Monitor<FolderMergeParams, FolderMergeResult> monitor)
        {
            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                var navigateTo = new TreeNavigator<Guid, Linker.Storage.Contract.Model.Folder>(linkerStorage.FolderStorage, Linker.Storage.Contract.Model.Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

                Linker.Storage.Contract.Model.Folder dest = navigateTo.MoveTo(monitor.Parameter.FolderDest, true);
                if (dest != null)
                {
                    foreach (var folderMerge in monitor.Parameter.FoldersMerge)
                    {
                        // The destination and the folders above it are not merged into it.
                        if (navigateTo.Contains(folderMerge)) continue;
                        linkerStorage.LinkFolderStorage.TransferPages(folderMerge.ID, dest.ID, true);
                    }

                    // Deletion is a separate second pass, so the pages of every listed folder have
                    // been transferred before any folder is removed.
                    foreach (var folderMerge in monitor.Parameter.FoldersMerge)
                    {
                        if (navigateTo.Contains(folderMerge)) continue;
                        linkerStorage.FolderStorage.DeleteItem(folderMerge);
                    }

                    // Receives the whole input list, including any folders skipped above.
                    linkerStorage.LinkEditStorage.UpdateLinksModified(monitor.Parameter.FoldersMerge);
                }

                // Runs whether or not the destination was found.
                linkerStorage.CleanOrphanedFolders();

                monitor.Result = new FolderMergeResult()
                {
                    Message = $"{monitor.Parameter.FoldersMerge.Count} folders merged to '{monitor.Parameter.FolderDest}'"
                };
            }
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Factory given to the navigator: a new folder is parented to the navigator's current
        /// location and takes its current depth.
        /// </summary>
        private Linker.Storage.Contract.Model.Folder CreateFolder(TreeNavigator<Guid, Linker.Storage.Contract.Model.Folder> treeNavigator, string strName)
        {
            var folder = Linker.Storage.Contract.Model.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }
    }

    class FolderMoveParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public Linker.Storage.Contract.Model.Folder FolderMove { get; set; }
        public string FolderDest { get; set; }
    }

    public class FolderMoveResult : Interfaces.IRefreshResult, Interfaces.IMessageResult
    {
        public Storage.Contract.Model.Folder FolderMove { get; set; }

        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.Folders;
    }

    class FolderMoveAction : IAsynAction<FolderMoveParams, FolderMoveResult>
    {
        public void Initialise(Monitor<FolderMoveParams, FolderMoveResult> monitor)
        {
            monitor.SetMessageTemplate("Folder Move: <%Status%>");
        }

        public void Execute(Monitor<FolderMoveParams, FolderMoveResult> monitor)
        {
            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                string strName = String.Empty;

                var navigateTo = new TreeNavigator<Guid, Linker.Storage.Contract.Model.Folder>(linkerStorage.FolderStorage, Linker.Storage.Contract.Model.Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

                navigateTo.MoveTo(monitor.Parameter.FolderMove.ID);
                // The origin path is read while the navigator is still on the folder being moved,
                // before MoveTo changes its location.
                var folderOrigin = navigateTo.MakePath();
                // This leaves the navigator on the destination, which the Contains and Peek calls
                // below rely on.
                Linker.Storage.Contract.Model.Folder folderDest = navigateTo.MoveTo(monitor.Parameter.FolderDest, true);
                if (folderDest != null)
                {
                    Linker.Storage.Contract.Model.Folder folderMove = (Linker.Storage.Contract.Model.Folder)monitor.Parameter.FolderMove.Clone();
                    // The move is skipped when the folder already sits directly under the
                    // destination, or when the navigator's path contains it, as it would when
                    // moving /A into /A/B. strName then stays empty and the message ends with ''.
                    if (folderMove.ParentID != folderDest.ID && !navigateTo.Contains(folderMove))
                    {
                        strName = this.FindNextName(navigateTo, folderMove.Name);
                        folderMove.Name = strName;
                        folderMove.MoveTo(folderDest);
                        linkerStorage.FolderStorage.UpdateItem(folderMove);
                        // Runs after the moved folder is saved, because child depths are computed
                        // starting from folderMove.Depth + 1.
                        UpdateChildrensDepth(linkerStorage.FolderStorage, folderMove);
                    }
                }

                monitor.Result = new FolderMoveResult()
                {
                    FolderMove = monitor.Parameter.FolderMove,
                    Message = $"Folder '{folderOrigin}' moved to '{monitor.Parameter.FolderDest}', '{strName}'"
                };
            }
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Walks the subtree breadth first: each pass fetches the children of the previous level's
        /// IDs, stores them with the current depth, then adds one to the depth. With the parent at
        /// depth 2, children get 3 and grandchildren 4; the loop ends at the first level that has
        /// no children.
        /// </summary>
        void UpdateChildrensDepth(Linker.Storage.Contract.Interface.Storage.Relation.IFolderStorage folderStorage, Linker.Storage.Contract.Model.Folder folderParent)
        {
            HashSet<Guid> folders = new HashSet<Guid>(new Guid[] { folderParent.ID });
            int depth = folderParent.Depth + 1;

            folders = new HashSet<Guid>(new Guid[] { folderParent.ID });
            List<Linker.Storage.Contract.Model.Folder> foldersChildren = folderStorage
                .FetchChildren(folders)
                .ToList();

            while (foldersChildren.Count > 0)
            {
                foreach (var fld in foldersChildren)
                {
                    fld.Depth = depth;
                    folderStorage.UpdateItem(fld);
                }
                ++depth;
                folders = new HashSet<Guid>(foldersChildren.Select(fld => fld.ID));
                foldersChildren = folderStorage
                    .FetchChildren(folders)
                    .ToList();
            }
        }

        private Linker.Storage.Contract.Model.Folder CreateFolder(TreeNavigator<Guid, Linker.Storage.Contract.Model.Folder> treeNavigator, string strName)
        {
            var folder = Linker.Storage.Contract.Model.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }

        /// <summary>
        /// Returns strName unchanged when no child of the navigator's location has that name.
        /// Otherwise trailing digits and whitespace are stripped and two-digit suffixes from 02
        /// upward are tried: a clash on "Docs 2" gives "Docs 02", then "Docs 03" if that is taken
        /// too. A name made only of digits and spaces is stripped to empty, giving " 02".
        /// </summary>
        private string FindNextName(TreeNavigator<Guid, Linker.Storage.Contract.Model.Folder> treeNavigator, string strName)
        {
            var strNameProvided = strName;

            var foundFolder = treeNavigator.Peek(strName);
            if (foundFolder != null)
            {
                System.Text.RegularExpressions.Regex reLastWords = new System.Text.RegularExpressions.Regex(@"[\s\d]+$");

                int id = 2;
                strName = reLastWords.Replace(strName, string.Empty);
                // The post-increment leaves id at 3 for the first retry inside the loop.
                strNameProvided = string.Format("{0} {1:00}", strName, id++);

                foundFolder = treeNavigator.Peek(strNameProvided);
                while (foundFolder != null)
                {
                    strNameProvided = string.Format("{0} {1:00}", strName, id++);
                    foundFolder = treeNavigator.Peek(strNameProvided);
                }
            }

            return strNameProvided;
        }
    }
}

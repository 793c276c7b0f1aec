/*
 * Tests the document's folder move and merge jobs as the folder panel starts them. Each test
 * builds stored folders and, in the first test, the panel's tree over them. Each job runs through
 * EngineZone.Run, whose completion arrives on the calling thread. Folder and link-folder storage
 * are then read back to check parents and placements. The first test moves a folder one level up,
 * merges a folder into its parent, and merges a whole subtree into one of its own members. The
 * second checks that a move into the moved folder's own subtree leaves it in place, and that a
 * valid move carries its children along.
 */
using System;
using System.Linq;
using Linker.Engine.Actions.Update.Folder;
using Linker.Engine.Document;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Tests.Engine.Document;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using Xunit;

namespace Linker.Tests.Engine.Folders
{
    /// <summary>
    /// The "Engine" collection runs these tests one at a time, because they share the application
    /// zone and its registered services.
    /// </summary>
    [Collection("Engine")]
    public class FolderMoveTests
    {
        /// <summary>
        /// The folder panel's tree, as the window builds it (SelectFolderTree)
        /// </summary>
        private sealed class FolderTree : BoundTreeRootSync<Guid, Folder>
        {
            /// <summary>
            /// The tree's root is a new home folder, and sibling names are compared with the
            /// current culture.
            /// </summary>
            public FolderTree() : base(Folder.CreateHome(), StringComparison.CurrentCulture)
            {
            }

            /// <summary>
            /// A folder the tree creates under a leaf takes that leaf's model ID as its ParentID.
            /// </summary>
            public override Folder CreateItem(BoundTreeLeafSync<Guid, Folder> treeLeafParent, string strName) => Folder.Create(treeLeafParent.Model.ID, strName);

            /// <summary>
            /// Guid.Empty counts as no folder at all.
            /// </summary>
            public override bool IsEmptyIdentity(Guid identity) => identity == Guid.Empty;
        }

        [Fact]
        public void MoveToParentAndMergeIntoParent_TakeTheFolderOneLevelUp()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            var storage = document.LinkerStorage;
            string[] strPaths = { "Work", "Work/Sub", "Work/Sub/Deep", "Work/Other" };
            // The paths are resolved in order with true as the second argument, so folders[0] to
            // folders[3] are Work, Work/Sub, Work/Sub/Deep and Work/Other, and the checks below
            // index them by that order.
            Folder[] folders = strPaths.Select(o => new ContextLocation(storage).GetFolder(o, true)).ToArray();
            DocumentJobTests.AddLink(document, "http://example.com/a", "A");
            long lngA = document.OpenLinkStorage().OpenLink("http://example.com/a").Page.ID;
            // Link A is placed in Work/Other only, so the merge below has a link to carry.
            storage.LinkFolderStorage.UpdateFolders(lngA, new[] { folders[3].ID }, true);
            FolderTree tree = new FolderTree();
            tree.Load(folders, null);

            // the panel's "Move folder to parent" and "Merge folder into parent"
            BoundTreeLeafSync<Guid, Folder> leafDeep = tree.LocateID(folders[2].ID);
            // The destination is the path of Deep's parent leaf, and the check after it expects
            // Deep to end up under Work, one level higher than before.
            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(leafDeep.Model, leafDeep.Parent.GetPath(), done));
            Assert.Equal(folders[0].ID, storage.FolderStorage.GetItem(folders[2].ID).ParentID);

            BoundTreeLeafSync<Guid, Folder> leafOther = tree.LocateID(folders[3].ID);
            // Other is merged using its own path, and the check after it expects A, its only link,
            // to move to Work.
            EngineZone.Run<FolderMergeResult>(done => document.AsyncUpdate.StartFolderMerge(new[] { leafOther.Model }, leafOther.GetPath(), done));
            Assert.Equal(new[] { folders[0].ID }, storage.LinkFolderStorage.FetchFolderIDs(lngA).ToArray());

            // "Merge folder to folder" with Work and its subtree into Work/Sub: Sub and Work above it keep their links
            DocumentJobTests.AddLink(document, "http://example.com/b", "B");
            long lngB = document.OpenLinkStorage().OpenLink("http://example.com/b").Page.ID;
            storage.LinkFolderStorage.UpdateFolders(lngB, new[] { folders[1].ID }, true);
            EngineZone.Run<FolderMergeResult>(done => document.AsyncUpdate.StartFolderMerge(new[] { folders[0], folders[1], folders[2] }, "Work/Sub", done));
            // Both links are checked in one tuple, and Single() also fails if a link ended up in
            // more than one folder.
            Assert.Equal((folders[0].ID, folders[1].ID), (storage.LinkFolderStorage.FetchFolderIDs(lngA).Single(), storage.LinkFolderStorage.FetchFolderIDs(lngB).Single()));
        }

        [Fact]
        public void FolderMove_MovesTheSubtreeButNeverIntoItself()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            // These folders are added straight to folder storage under KnownFolder.Home, with no
            // tree, and Other is a sibling used as the valid destination.
            var folders = document.LinkerStorage.FolderStorage;
            Folder work = folders.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
            Folder sub = folders.AddItem(work.ID, Folder.Create(work.ID, "Sub"));
            folders.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Other"));

            // the destination's path holds the moved folder: nothing moves
            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(work, "Work/Sub", done));
            // A ParentID still equal to Home shows that the refused move changed nothing.
            Assert.Equal(KnownFolder.Home, folders.GetItem(work.ID).ParentID);

            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(work, "Other", done));
            Assert.Equal("Other", folders.GetParent(work.ID).Name);
            // Sub keeps Work as its parent, so the subtree travels with the folder instead of
            // being left behind.
            Assert.Equal(work.ID, folders.GetItem(sub.ID).ParentID);
        }
    }
}

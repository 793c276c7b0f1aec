using Linker.Engine.Actions.Update.Folder;
using Linker.Engine.Document;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Xunit;

namespace Linker.Tests.Engine.Folders
{
    [Collection("Engine")]
    public class FolderMoveTests
    {
        [Fact]
        public void FolderMove_MovesTheSubtreeButNeverIntoItself()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            var folders = document.LinkerStorage.FolderStorage;
            Folder work = folders.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
            Folder sub = folders.AddItem(work.ID, Folder.Create(work.ID, "Sub"));
            folders.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Other"));

            // the destination's path holds the moved folder: nothing moves
            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(work, "Work/Sub", done));
            Assert.Equal(KnownFolder.Home, folders.GetItem(work.ID).ParentID);

            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(work, "Other", done));
            Assert.Equal("Other", folders.GetParent(work.ID).Name);
            Assert.Equal(work.ID, folders.GetItem(sub.ID).ParentID);
        }
    }
}

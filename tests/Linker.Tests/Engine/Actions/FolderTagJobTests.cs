/*
 * Runs the folder and tag maintenance jobs against a fresh document and checks their effect in
 * storage. Each job is started through the document's AsyncUpdate and awaited with EngineZone.Run,
 * so every step reads the state the one before it left. A single link is filed or tagged at the
 * start, so each assertion can also check that link's memberships. Folders are found by slash path
 * through ContextLocation, and a missing path gives null.
 */
using System.Linq;
using Linker.Engine.Actions.Update.Folder;
using Linker.Engine.Actions.Update.Tag;
using Linker.Engine.Document;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Tests.Engine.Document;
using Xunit;

namespace Linker.Tests.Engine.Actions
{
    [Collection("Engine")]
    public class FolderTagJobTests
    {
        /// <summary>
        /// Looks a folder up without creating it. The Null asserts below rely on a missing path
        /// giving null.
        /// </summary>
        private static Folder Find(LinkerDocument document, string strPath)
        {
            return new ContextLocation(document.LinkerStorage).GetFolder(strPath, false);
        }

        [Fact]
        public void Folders_RenamedCopiedMovedMergedCleanedAndDeleted()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            IWebLynxStorage storage = document.LinkerStorage;
            // Passing true creates Work and Work/Projects, so the fact starts from a two-level
            // tree.
            Folder projects = new ContextLocation(storage).GetFolder("Work/Projects", true);
            DocumentJobTests.AddLink(document, "http://example.com/a", "A");
            long lngA = document.OpenLinkStorage().OpenLink("http://example.com/a").Page.ID;
            // Files link A in Projects, giving it the folder membership that the later copy, move
            // and merge are checked against.
            storage.LinkFolderStorage.UpdateFolders(lngA, new[] { projects.ID }, true);

            // The name is changed on the object first and the update job writes it, so the folder
            // is found at Work/Plans afterwards.
            projects.Name = "Plans";
            EngineZone.Run<FolderUpdateResult>(done => document.AsyncUpdate.StartFolderUpdate(projects, done));
            Folder work = Find(document, "Work");
            // Copying Work into Backup copies its subtree, and link A gains a membership in the
            // copied Plans: two folder IDs afterwards.
            EngineZone.Run<FolderCopyResult>(done => document.AsyncUpdate.StartFolderCopy(work, "Backup", done));
            Folder copy = Find(document, "Backup/Work/Plans");
            Assert.NotNull(copy);
            Assert.Equal(2, storage.LinkFolderStorage.FetchFolderIDs(lngA).Count());

            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(Find(document, "Work/Plans"), "Archive", done));
            Assert.Null(Find(document, "Work/Plans"));
            Folder plans = Find(document, "Archive/Plans");
            // The move keeps the folder's identity: the folder now at Archive/Plans has the ID the
            // folder had when it was created as Projects.
            Assert.Equal(projects.ID, plans.ID);
            // a folder is not moved into itself
            EngineZone.Run<FolderMoveResult>(done => document.AsyncUpdate.StartFolderMove(Find(document, "Archive"), "Archive/Plans", done));
            Assert.NotNull(Find(document, "Archive/Plans"));

            // Merging Plans and its copy into Merged leaves link A with the single Merged folder
            // in place of both, and Plans is gone from Archive.
            EngineZone.Run<FolderMergeResult>(done => document.AsyncUpdate.StartFolderMerge(new[] { plans, copy }, "Merged", done));
            Folder merged = Find(document, "Merged");
            Assert.Equal(new[] { merged.ID }, storage.LinkFolderStorage.FetchFolderIDs(lngA).ToArray());
            Assert.Null(Find(document, "Archive/Plans"));

            Folder dupFirst = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Dup"));
            // adding under a taken name gives the folder there, so the duplicate is made by a rename
            Folder dupSecond = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Dup 2"));
            // After this rename and store, Home has two children named Dup.
            dupSecond.Name = "Dup";
            storage.FolderStorage.UpdateItem(dupSecond);
            Folder dupElsewhere = storage.FolderStorage.AddItem(merged.ID, Folder.Create(merged.ID, "Dup"));
            // The link is filed under the second twin, so the check after the job shows that the
            // surviving Dup still holds it.
            storage.LinkFolderStorage.UpdateFolders(lngA, new[] { dupSecond.ID }, false);
            EngineZone.Run<FolderRemoveDuplicateResult>(done => document.AsyncUpdate.StartFolderRemoveDuplicate(done));
            Assert.Single(storage.FolderStorage.FetchChildren(KnownFolder.Home), o => o.Name == "Dup");
            Assert.Contains(storage.FolderStorage.FetchChildren(KnownFolder.Home).Single(o => o.Name == "Dup").ID, storage.LinkFolderStorage.FetchFolderIDs(lngA));
            // a folder named like a duplicate under another parent is left alone
            Assert.Contains(storage.FolderStorage.FetchChildren(merged.ID), o => o.ID == dupElsewhere.ID);

            // With Plans moved out and then merged away, Archive and Work hold nothing, and the
            // job removes them.
            EngineZone.Run<FolderRemoveEmptyResult>(done => document.AsyncUpdate.StartFolderRemoveEmpty(done));
            Assert.Null(Find(document, "Archive"));
            Assert.Null(Find(document, "Work"));
            EngineZone.Run<FolderDeleteResult>(done => document.AsyncUpdate.StartFolderDelete(new[] { merged }, done));
            Assert.Null(Find(document, "Merged"));

            // a copy into the folder's own subtree is copied once
            new ContextLocation(storage).GetFolder("Loop/Inner", true);
            // Copying Loop into its own child Loop/Inner copies the subtree once: one Loop/Inner
            // appears inside, and no deeper Loop follows.
            EngineZone.Run<FolderCopyResult>(done => document.AsyncUpdate.StartFolderCopy(Find(document, "Loop"), "Loop/Inner", done));
            Assert.NotNull(Find(document, "Loop/Inner/Loop/Inner"));
            Assert.Null(Find(document, "Loop/Inner/Loop/Inner/Loop"));
        }

        [Fact]
        public void Tags_RenamedMergedCleanedAndDeleted()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            IWebLynxStorage storage = document.LinkerStorage;
            DocumentJobTests.AddLink(document, "http://example.com/a", "A");
            long lngA = document.OpenLinkStorage().OpenLink("http://example.com/a").Page.ID;
            // Red and Blue start as separate tags. The link carries only Blue, and Unused has no
            // link for the empty-tag job to find.
            Tag red = storage.TagStorage.AddItem(Tag.Create("Red", 1)), blue = storage.TagStorage.AddItem(Tag.Create("Blue", 2));
            storage.TagStorage.AddItem(Tag.Create("Unused", 3));
            storage.LinkTagStorage.UpdateTags(lngA, new[] { blue.ID }, false);

            red.Name = "Crimson";
            // As with folders, the rename is made on the object and written by the update job.
            EngineZone.Run<TagUpdateResult>(done => document.AsyncUpdate.StartTagUpdate(red, done));
            Assert.Equal("Crimson", storage.TagStorage.GetItem(red.ID).Name);
            // Merging Crimson and Blue into Colour removes Blue by name, and the link's tag
            // becomes Colour.
            EngineZone.Run<TagMergesResult>(done => document.AsyncUpdate.StartTagMerge(new[] { red, blue }, "Colour", done));
            Assert.Null(storage.TagStorage.FindItem("Blue"));
            Assert.Equal(new[] { "Colour" }, storage.LinkTagStorage.FetchTags(lngA).Select(o => o.Name).ToArray());

            // Two tags share the name Twin, and the link uses the second of them.
            Tag twin = storage.TagStorage.AddItem(Tag.Create("Twin", 4)), twinAgain = storage.TagStorage.AddItem(Tag.Create("Twin", 5));
            storage.LinkTagStorage.UpdateTags(lngA, new[] { twinAgain.ID }, false);
            // Leaves a single Twin, and the link stays tagged with a tag of that name.
            EngineZone.Run<TagRemoveDuplicateResult>(done => document.AsyncUpdate.StartTagRemoveDuplicate(done));
            Assert.Single(storage.TagStorage.FetchAll(), o => o.Name == "Twin");
            Assert.Contains("Twin", storage.LinkTagStorage.FetchTags(lngA).Select(o => o.Name));

            // Unused has no link and is removed. Colour and Twin are on the link and stay.
            EngineZone.Run<TagRemoveEmptyResult>(done => document.AsyncUpdate.StartTagRemoveEmpty(done));
            Assert.Null(storage.TagStorage.FindItem("Unused"));
            // Deleting Colour takes it off the link, leaving only Twin.
            EngineZone.Run<TagDeleteResult>(done => document.AsyncUpdate.StartTagDelete(new[] { storage.TagStorage.FindItem("Colour") }, done));
            Assert.Equal(new[] { "Twin" }, storage.LinkTagStorage.FetchTags(lngA).Select(o => o.Name).ToArray());
        }
    }
}

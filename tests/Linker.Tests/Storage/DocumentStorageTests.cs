/*
 * Runs each document storage job through WebLynxStorage, from a document created by
 * StorageDocument, and asserts what reads back. The jobs cover links, folders, tags, notes,
 * settings, auto-filers, list views, deltas and sync, the link check queue, a compacting copy and
 * the folder path navigator. Create gives a storage on a new file, and Close followed by Open
 * reads the same file again, so data is shown to outlive the connection. Most tests build their
 * links with the shared SaveLink helper, and each disposes the document through using when it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage;
using WelmeLio.Core.Data.FactorySQLite;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using Xunit;

namespace Linker.Tests.Storage
{
    /// <summary>
    /// The document storage jobs, each through WebLynxStorage on a file opened as the engine opens it
    /// </summary>
    public class DocumentStorageTests
    {
        /// <summary>
        /// URL_A and URL_C share the host example.com, while URL_B is on another host; URL_A also
        /// carries a path and a query string.
        /// </summary>
        private const string URL_A = "http://example.com/a/page.html?x=1";
        private const string URL_B = "https://news.example.org/b";
        private const string URL_C = "http://example.com/c";

        /// <summary>
        /// OpenCreateLink returns the existing link for a known URL, so calling this again with the
        /// same URL edits that link rather than adding one; the created flag is ignored.
        /// </summary>
        private static LinkEdit SaveLink(WebLynxStorage storage, string strURL, string strName, string strDescription = null)
        {
            LinkEdit link = storage.LinkEditStorage.OpenCreateLink(strURL, out _);
            link.Page.Name = strName;
            link.Page.Description = strDescription;
            storage.LinkEditStorage.SaveLink(link);
            return link;
        }

        [Fact]
        public void CreateCloseReopen_KeepsTablesAndData()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit link = SaveLink(storage, URL_A, "A page");
                Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, false);
                // Closing before Open makes the checks below read from the file as reopened, not
                // from the first connection.
                doc.Close();

                storage = doc.Open();
                using (IScopeInstance scope = doc.Connection.EnterUpdate())
                {
                    // sqlite_master lists every table in the file; Subset lets the file hold
                    // tables beyond the expected ones.
                    var tables = scope.FetchAll<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                    Assert.Subset(new HashSet<string>(tables), new HashSet<string> { "Page", "Site", "Folder", "FolderPage", "Tag", "TagPage", "PageNote", "Setting", "AutoFiler", "CheckLock" });
                }
                LinkEdit linkBack = storage.LinkEditStorage.OpenLink(URL_A);
                Assert.Equal("A page", linkBack.Page.Name);
                Assert.Equal("Work", storage.FolderStorage.GetItem(folder.ID).Name);
                // The folder placement made before Close is still there after Open.
                Assert.Equal(new[] { folder.ID }, storage.LinkFolderStorage.FetchFolderIDs(link.Page.ID).ToArray());
                doc.Close();
            }
        }

        [Fact]
        public void StoreAndReadBack_LinksFoldersTagsNotesSettingsAutoFilers()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = SaveLink(storage, URL_A, "A page", "About A");
                linkA.Site.Rating = 4;
                // The rating lives on the Site record, so the link is saved a second time to store
                // it.
                storage.LinkEditStorage.SaveLink(linkA);

                LinkEdit linkBack = storage.LinkEditStorage.OpenLink(new LinkURL(URL_A));
                Assert.Equal(("A page", "About A", "http://example.com", 4), (linkBack.Page.Name, linkBack.Page.Description, linkBack.Site.Path, linkBack.Site.Rating));
                // Opening a URL that is already stored reports bCreated false.
                storage.LinkEditStorage.OpenCreateLink(URL_A, out bool bCreated);
                Assert.False(bCreated);

                // Folder tree: Home > Work > Projects
                Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                Folder projects = storage.FolderStorage.AddItem(work.ID, Folder.Create(work.ID, "Projects"));
                // FetchPath returns the chain from the first folder below Home down to the given
                // one, so Home itself is not in the list.
                Assert.Equal(new[] { "Work", "Projects" }, storage.FolderStorage.FetchPath(projects.ID).Select(o => o.Name).ToArray());
                Assert.Equal(work.ID, storage.FolderStorage.GetParent(projects.ID).ID);
                Assert.Equal(projects.ID, storage.FolderStorage.GetChild(work.ID, "Projects").ID);
                Assert.Equal(new[] { projects.ID }, storage.FolderStorage.FetchChildren(work.ID).Select(o => o.ID).ToArray());

                // Move the link between folders
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { work.ID }, false);
                // After this call with true, projects is the link's only folder and work holds no
                // items, as the next two asserts check.
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { projects.ID }, true);
                Assert.Equal(new[] { projects.ID }, storage.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID).ToArray());
                Assert.Equal(0, storage.LinkFolderStorage.FetchFolderItemCount(work.ID));
                // TransferPages moves the link's placement from projects back to work.
                storage.LinkFolderStorage.TransferPages(projects.ID, work.ID, true);
                Assert.Equal(new[] { work.ID }, storage.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID).ToArray());

                // Tag and untag, one link and a list of links
                Tag red = storage.TagStorage.AddItem(Tag.Create("Red", 0xff0000));
                Assert.Equal(red.ID, storage.TagStorage.FindItem("Red").ID);
                storage.LinkTagStorage.UpdateTags(linkA.Page.ID, new[] { red.ID }, false);
                Assert.Equal(new[] { "Red" }, storage.LinkTagStorage.FetchTags(linkA.Page.ID).Select(o => o.Name).ToArray());
                // RemoveTags drops every tag from the link.
                storage.LinkTagStorage.RemoveTags(linkA.Page.ID);
                Assert.Empty(storage.LinkTagStorage.FetchTagIDs(linkA.Page.ID));
                LinkEdit linkB = SaveLink(storage, URL_B, "B page");
                storage.LinkListTagStorage.SetTag(new[] { linkA.Page.ID == 0 ? null : new LinkURL(URL_A), new LinkURL(URL_B) }, red.ID);
                // Both links now carry Red, so the list fetch gives a single tag entry whose
                // PageCount is 2.
                Assert.Equal(2, storage.LinkListTagStorage.FetchTags(new[] { new LinkURL(URL_A), new LinkURL(URL_B) }).Single().PageCount);
                // Clearing the tag on B alone leaves it on A.
                storage.LinkListTagStorage.ClearTag(new[] { new LinkURL(URL_B) }, red.ID);
                Assert.Equal(new[] { red.ID }, storage.LinkTagStorage.FetchTagIDs(linkA.Page.ID).ToArray());
                Assert.Empty(storage.LinkTagStorage.FetchTagIDs(linkB.Page.ID));

                // Notes
                storage.LinkEditStorage.UpdateNote(new LinkURL(URL_A), "Read later");
                Assert.Equal("Read later", storage.LinkEditStorage.FetchNote(new LinkURL(URL_A)).Note);
                // A note saved through LinkEditStorage reads back the same through
                // LinkListNoteStorage.
                Assert.Equal("Read later", storage.LinkListNoteStorage.FetchItem(new LinkURL(URL_A)).Note);
                storage.LinkListNoteStorage.DeleteItems(new[] { new LinkURL(URL_A) });
                // After DeleteItems, FetchItem answers null for the link rather than an empty
                // note.
                Assert.Null(storage.LinkListNoteStorage.FetchItem(new LinkURL(URL_A)));

                // Settings and auto-filers
                storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", "Dark");
                Assert.Equal("Dark", storage.SettingsStorage.FetchSetting(SettingType.General, "Theme"));
                // FetchAllSettings returns the settings of one type keyed by name.
                Assert.Equal("Dark", storage.SettingsStorage.FetchAllSettings(SettingType.General)["Theme"]);
                AutoFilerRef filer = storage.AutoFilerStorage.AddItem(new AutoFilerRef() { Name = "Sort news" });
                // The filer's rule data is stored apart from its name and read by id through
                // FetchData.
                storage.AutoFilerStorage.UpdateData(filer.ID, "<rules/>");
                Assert.Equal("Sort news", storage.AutoFilerStorage.FindItem("Sort news").Name);
                Assert.Equal("<rules/>", storage.AutoFilerStorage.FetchData(filer.ID));
                Assert.Single(storage.AutoFilerStorage.FetchAll());
            }
        }

        [Fact]
        public void ListViews_FolderTagAndSearch_FilteredAndSorted()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = SaveLink(storage, URL_A, "Alpha");
                // The percent sign in this name tests that search text is matched literally.
                LinkEdit linkB = SaveLink(storage, URL_B, "Bravo 100%");
                LinkEdit linkC = SaveLink(storage, URL_C, "Charlie");
                // Only C gets rating 5; the other links keep the rating they were saved with.
                storage.LinkEditStorage.UpdateLinkPageRating(new LinkURL(URL_C), 5);
                Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { work.ID }, false);
                storage.LinkFolderStorage.UpdateFolders(linkC.Page.ID, new[] { work.ID }, false);
                Tag zed = storage.TagStorage.AddItem(Tag.Create("Zed", 1));
                Tag abe = storage.TagStorage.AddItem(Tag.Create("Abe", 2));
                storage.LinkTagStorage.UpdateTags(linkA.Page.ID, new[] { zed.ID, abe.ID }, false);
                storage.LinkTagStorage.UpdateTags(linkB.Page.ID, new[] { zed.ID }, false);

                // Every filter in these tests sets RatingMax = 5. A DeltaMonitor built with null
                // makes a full fetch; one built from an earlier monitor's DeltaRecord returns only
                // later changes, as the Deltas test shows.
                List<LinkView> folderLinks = storage.CreateLinkViewFetchFolder(work, new ListFilterQP() { RatingMax = 5 }).FetchAll(new DeltaMonitor(null)).ToList();
                // Names are sorted here so the assert does not depend on the fetch order.
                Assert.Equal(new[] { "Alpha", "Charlie" }, folderLinks.Select(o => o.Name).OrderBy(o => o).ToArray());
                // Alpha's tags come back as Abe then Zed, although Zed was added first.
                Assert.Equal(new[] { "Abe", "Zed" }, folderLinks.Single(o => o.Name == "Alpha").Tags.Select(o => o.Name).ToArray());

                // With RatingMin and RatingMax both 5, only Charlie (rated 5 above) remains of the
                // two links in Work.
                List<LinkView> rated = storage.CreateLinkViewFetchFolder(work, new ListFilterQP() { RatingMin = 5, RatingMax = 5 }).FetchAll(new DeltaMonitor(null)).ToList();
                Assert.Equal("Charlie", rated.Single().Name);

                List<LinkView> tagged = storage.CreateLinkViewFetchTags(new[] { zed }, new ListFilterQP() { RatingMax = 5 }).FetchAll(new DeltaMonitor(null)).ToList();
                Assert.Equal(new[] { "Alpha", "Bravo 100%" }, tagged.Select(o => o.Name).OrderBy(o => o).ToArray());

                // "100%" matches only "Bravo 100%".
                ILinkViewFetch search = storage.CreateLinkViewFetchConstruct(new ListFilterQP() { Search = "100%", RatingMax = 5 });
                Assert.Equal("Bravo 100%", search.FetchAll(new DeltaMonitor(null)).Single().Name);
                // If % were a wildcard, "a%a" would match "Alpha", which starts and ends with an
                // a; an empty result shows it is taken as a literal character.
                ILinkViewFetch searchPercent = storage.CreateLinkViewFetchConstruct(new ListFilterQP() { Search = "a%a", RatingMax = 5 });
                Assert.Empty(searchPercent.FetchAll(new DeltaMonitor(null)));
                // Upper-case "CHARL" still finds "Charlie", so search ignores case; excluding Zed
                // does not drop Charlie, which has no tags.
                ILinkViewFetch searchCase = storage.CreateLinkViewFetchConstruct(new ListFilterQP() { Search = "CHARL", RatingMax = 5, ExcludeTags = new[] { zed.ID } });
                Assert.Equal("Charlie", searchCase.FetchAll(new DeltaMonitor(null)).Single().Name);

                // The example.com URLs come back as A before C. URL_B, on another host, is
                // filtered out before the comparison.
                Assert.Equal(new[] { URL_A, "http://example.com/c" }, storage.CreateLinkViewFetchConstruct(new ListFilterQP() { RatingMax = 5 }).FetchTopURLs(3)
                    .Select(o => o.URL).Where(o => o.StartsWith("http://example.com")).ToArray());
            }
        }

        [Fact]
        public void DeleteAndClean_SoftDeleteUndeleteAndOrphans()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = SaveLink(storage, URL_A, "Alpha");
                Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                Folder sub = storage.FolderStorage.AddItem(work.ID, Folder.Create(work.ID, "Sub"));
                Tag red = storage.TagStorage.AddItem(Tag.Create("Red", 1));
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { sub.ID }, false);
                storage.LinkTagStorage.UpdateTags(linkA.Page.ID, new[] { red.ID }, false);

                // Soft delete and undelete of a placement
                storage.LinkFolderStorage.RemoveFolders(linkA.Page.ID);
                Assert.Empty(storage.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID));
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { sub.ID }, false);
                Assert.Equal(new[] { sub.ID }, storage.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID).ToArray());

                // Deleting the parent folder orphans the sub folder and its links
                storage.FolderStorage.DeleteItem(work);
                Assert.Null(storage.FolderStorage.FetchAll().FirstOrDefault(o => o.ID == work.ID));
                storage.CleanOrphanedFolders();
                // After the clean no folder is left, so Sub went with its deleted parent, along
                // with the link's placement in Sub.
                Assert.Empty(storage.FolderStorage.FetchAll());
                Assert.Empty(storage.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID));

                storage.TagStorage.DeleteItem(red);
                // Deleting the tag and cleaning removes the link's placement in it.
                storage.CleanOrphanedTags();
                Assert.Empty(storage.LinkTagStorage.FetchTagIDs(linkA.Page.ID));
                // Adding a tag with the same name again gives it a new id rather than restoring
                // the deleted one.
                Tag redAgain = storage.TagStorage.AddItem(Tag.Create("Red", 1));
                Assert.NotEqual(red.ID, redAgain.ID);
                Assert.Single(storage.TagStorage.FetchAll());

                // The link page goes, and cleaning removes every row left without it
                storage.LinkEditStorage.UpdateNote(new LinkURL(URL_A), "note");
                storage.LinkEditStorage.DeleteLink(new LinkURL(URL_A));
                // Right after DeleteLink the link is already gone from list views, before any
                // cleaning.
                Assert.Empty(storage.CreateLinkViewFetchConstruct(new ListFilterQP() { RatingMax = 5 }).FetchAllIDs());
                storage.CleanOrphanedData(false);
                using (IScopeInstance scope = doc.Connection.EnterUpdate())
                {
                    foreach (string strTable in new[] { "Page", "Site", "Folder", "FolderPage", "TagPage", "PageNote" })
                    {
                        // Each table that hangs on the deleted page is empty after
                        // CleanOrphanedData(false).
                        Assert.Equal(0, scope.ExecuteScalar<int>("SELECT COUNT(*) FROM " + strTable));
                    }
                    // Tag keeps its one row, redAgain, which is not tied to any page.
                    Assert.Equal(1, scope.ExecuteScalar<int>("SELECT COUNT(*) FROM Tag"));
                }
            }
        }

        [Fact]
        public void Deltas_ChangesSinceAVersionAreReportedForSync()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = SaveLink(storage, URL_A, "Alpha");
                Tag red = storage.TagStorage.AddItem(Tag.Create("Red", 1));
                Tag blue = storage.TagStorage.AddItem(Tag.Create("Blue", 2));

                // Each monitor records the state of a full fetch, for the delta fetches below to
                // start from.
                var tagMonitor = new DeltaMonitor(null);
                Assert.Equal(2, storage.TagFetch.FetchAll(tagMonitor).Count());
                var linkMonitor = new DeltaMonitor(null);
                ILinkViewFetch fetch = storage.CreateLinkViewFetchConstruct(new ListFilterQP() { RatingMax = 5 });
                Assert.Single(fetch.FetchAll(linkMonitor));
                // The pause keeps the changes below apart in time from the fetches just recorded.
                System.Threading.Thread.Sleep(20);

                red.Name = "Crimson";
                storage.TagStorage.UpdateItem(red);
                storage.TagStorage.DeleteItem(blue);
                SaveLink(storage, URL_B, "Bravo");

                // A DeltaRecord taken from the earlier monitor limits FetchAll to tags changed
                // since then (the rename of Red), while FetchDeleted gives the ids deleted since
                // then (Blue).
                var tagDelta = new DeltaMonitor(new DeltaRecord(tagMonitor));
                Assert.Equal(new[] { "Crimson" }, storage.TagFetch.FetchAll(tagDelta).Select(o => o.Name).ToArray());
                Assert.Equal(new[] { blue.ID }, storage.TagFetch.FetchDeleted(tagDelta).ToArray());
                // The link view gives only Bravo, the one link saved after linkMonitor's fetch.
                Assert.Equal("Bravo", fetch.FetchAll(new DeltaMonitor(new DeltaRecord(linkMonitor))).Single().Name);

                using (var sync = storage.CreateSync())
                {
                    // Both tags are waiting to be pushed, Blue marked as deleted; both sides are
                    // ordered by id, so the order of the push list does not matter.
                    var pushed = sync.TagStorage.SyncPushFetch(500).ToList();
                    Assert.Equal(new[] { (red.ID, false), (blue.ID, true) }.OrderBy(o => o.Item1), pushed.Select(o => (o.ID, o.Deleted)).OrderBy(o => o.Item1));
                    // Neither link has been pushed yet, so both are listed.
                    Assert.Equal(2, sync.LinkStorage.SyncPushFetch(500).Count());
                    // SyncPushComplete is given the pushed ids, and the pull below then stores a
                    // server version on each tag.
                    sync.TagStorage.SyncPushComplete(pushed.Select(o => o.ID));
                    sync.TagStorage.SyncPullUpdate(new[] { new Linker.Storage.Contract.Model.Sync.TagSync() { ID = red.ID, Name = "Crimson", DisplayColor = 1, ServerVersion = 7 },
                                                           new Linker.Storage.Contract.Model.Sync.TagSync() { ID = blue.ID, Name = "Blue", Deleted = true, ServerVersion = 9 } });
                    // Nothing is left to push once the push was completed and the pull applied.
                    Assert.Empty(sync.TagStorage.SyncPushFetch(500));
                    var version = sync.TagStorage.SyncMaxServerVersion();
                    // Only Red, with server version 7, is counted, so min, max and check are all 7
                    // and the count is 1; Blue, pulled as deleted with version 9, is not among
                    // them.
                    Assert.Equal((7UL, 7UL, 1UL, 7UL), (version.MinServerVersion.Value, version.MaxServerVersion.Value, version.CountServerVersion, version.CheckServerVersion.Value));
                }
            }
        }

        [Fact]
        public void HarmlessMistakes_AreAnsweredAsTheCodeSays()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                SaveLink(storage, URL_A, "Alpha");

                // An empty setting value deletes the setting and reports nothing stored
                storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", "Dark");
                // Setting an empty value deletes the stored one, and UpdateSetting returns false;
                // a non-empty value returns true.
                Assert.False(storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", ""));
                Assert.Null(storage.SettingsStorage.FetchSetting(SettingType.General, "Theme"));
                Assert.True(storage.SettingsStorage.UpdateSetting(SettingType.General, "Theme", "Light"));
                Assert.Equal("Light", storage.SettingsStorage.FetchAllSettings(SettingType.General)["Theme"]);

                // A blank log entry is not written; an empty note is stored as no note
                storage.LinkEditStorage.AddLog(new LinkURL(URL_A), LogType.Comment, "   ");
                Assert.Empty(storage.LinkEditStorage.FetchLog(new LinkURL(URL_A)));
                storage.LinkEditStorage.UpdateNote(new LinkURL(URL_A), "");
                // An empty note reads back with HaveNote false.
                Assert.False(storage.LinkEditStorage.FetchNote(new LinkURL(URL_A)).HaveNote);

                // A relative URL cannot be opened; an unknown link opens as null
                Assert.Throws<FormatException>(() => storage.LinkEditStorage.OpenLink("just/a/path"));
                Assert.Null(storage.LinkEditStorage.OpenLink("http://unknown.example.net/"));

                // A disposed storage refuses further use
                storage.Dispose();
                // After Dispose even reading a sub-storage property throws
                // ObjectDisposedException.
                Assert.Throws<ObjectDisposedException>(() => storage.TagStorage);
            }
        }

        [Fact]
        public void LinkCheckQueue_UncheckedAndDueLinksWithCheckLocks()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = storage.LinkEditStorage.OpenCreateLink(URL_A, out _);
                // EnsureOnline is called before PageOnline is written; A is then saved as checked
                // and valid, last checked ten days ago.
                linkA.EnsureOnline();
                linkA.PageOnline.OnlineStatus = OnlineState.Valid;
                linkA.PageOnline.DateLastCheck = DateTime.Now.AddDays(-10);
                storage.LinkEditStorage.SaveLink(linkA);
                SaveLink(storage, URL_B, "Bravo");

                // B has never been checked, so only B is unchecked.
                Assert.Equal(new[] { URL_B }, storage.GetUncheckedLinks().Select(o => o.URL).ToArray());
                // With a one-day interval both links are due: A was checked ten days ago and B
                // never.
                Assert.Equal(2, storage.GetLinksToCheck(TimeSpan.FromDays(1)).Count());
                // With a thirty-day interval A's check ten days ago is still recent, so only B is
                // due.
                Assert.Equal(new[] { URL_B }, storage.GetLinksToCheck(TimeSpan.FromDays(30)).Select(o => o.URL).ToArray());
                // Marking B as loading removes it from the unchecked list until
                // ResetLoadingStatus.
                storage.SetLoadingStatus(new[] { new LinkURL(URL_B) });
                Assert.Empty(storage.GetUncheckedLinks());
                storage.ResetLoadingStatus(new LinkURL(URL_B));
                Assert.Single(storage.GetUncheckedLinks());
                storage.SetLoadingStatus(new[] { new LinkURL(URL_B) });
                // B was marked as loading again, yet after CleanOrphanedData(true) it is unchecked
                // once more, so this call clears that mark.
                storage.CleanOrphanedData(true);
                Assert.Single(storage.GetUncheckedLinks());

                // a folder's checked links come back only with bIncludeInvalid, once their check failed
                Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { work.ID }, false);
                // A is valid, so it is not returned even with bIncludeInvalid true.
                Assert.Empty(storage.GetUncheckedFolderLinks(work.ID, true));
                linkA.PageOnline.OnlineStatus = OnlineState.Offline;
                storage.LinkEditStorage.SaveLink(linkA);
                Assert.Empty(storage.GetUncheckedFolderLinks(work.ID, false));
                // Once A is offline, only the call with bIncludeInvalid true returns it.
                Assert.Equal(new[] { URL_A }, storage.GetUncheckedFolderLinks(work.ID, true).Select(o => o.URL).ToArray());
            }
        }

        [Fact]
        public void CompactRecover_CopiesTheLiveRowsIntoAFreshFile()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                LinkEdit linkA = SaveLink(storage, URL_A, "Alpha");
                SaveLink(storage, URL_B, "Bravo");
                Folder work = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                storage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { work.ID }, false);
                storage.LinkEditStorage.DeleteLink(new LinkURL(URL_B));
                doc.Close();

                // As DocumentMacros.CompactRecoverDocument
                string strRecoverName = doc.FileName + "-recover.linker";
                using (IScopeConnection db0 = SQLiteScopeConnection.OpenDataBase(doc.FileName))
                {
                    // Both files get the current tables before CopyTables copies the rows from the
                    // first into the second.
                    DatabaseOperations.CheckCreateTables(db0);
                    using (IScopeConnection db1 = SQLiteScopeConnection.OpenDataBase(strRecoverName))
                    {
                        DatabaseOperations.CheckCreateTables(db1);
                        DatabaseOperations.CopyTables(db0, db1);
                        var recovered = new WebLynxStorage(db1);
                        Assert.Equal("Alpha", recovered.LinkEditStorage.OpenLink(URL_A).Page.Name);
                        // B, deleted before Close, is not in the copy, while A and its folder
                        // placement are.
                        Assert.Null(recovered.LinkEditStorage.OpenLink(URL_B));
                        Assert.Equal(new[] { work.ID }, recovered.LinkFolderStorage.FetchFolderIDs(linkA.Page.ID).ToArray());
                    }
                }
            }
        }

        [Fact]
        public void FolderPaths_NavigatorCreatesAndWalksTheTreeByPath()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                // The navigator walks FolderStorage from Home, makes missing folders through
                // CreateFolder, and cleans each path through FolderHelper.CleanFolderPath.
                var navigator = new TreeNavigator<Guid, Folder>(storage.FolderStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);
                // The path uses backslashes and a name padded with spaces; it reads back as "Bank"
                // at depth 3, and MakePath joins the names with forward slashes.
                Folder bank = navigator.MoveTo(@"Example Folders\Administration\ Bank ");
                Assert.Equal(new[] { ("Example Folders", 1), ("Administration", 2), ("Bank", 3) },
                    storage.FolderStorage.FetchPath(bank.ID).Select(o => (o.Name, o.Depth)).ToArray());
                Assert.Equal("Example Folders/Administration/Bank", navigator.MakePath());

                navigator.MoveTo("Example Folders");
                // Enter takes a path relative to the current folder and creates Tax under
                // Administration.
                navigator.Enter("Administration/Tax");
                Assert.Equal("Example Folders/Administration/Tax", navigator.MakePath());
                // Exit returns to the folder Enter started from, not to Tax's direct parent.
                Assert.Equal("Example Folders", navigator.Exit().Name);
                // With false MoveTo creates nothing for an unknown path and returns null.
                Assert.Null(navigator.MoveTo("Nowhere", false));
                // Home still has one child, so the paths above reused "Example Folders" and the
                // null MoveTo made nothing.
                Assert.Single(storage.FolderStorage.FetchChildren(KnownFolder.Home));
            }
        }

        /// <summary>
        /// The new folder's parent is the navigator's current Location and its Depth is the
        /// navigator's Depth, which yields the 1, 2, 3 read back above.
        /// </summary>
        private static Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
        {
            Folder folder = Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }
    }
}

/*
 * Runs documents against an in-process online service, OnlineServiceHost, to check sign-out, a
 * refused bucket share, and two-way sync of links, folders, tags and notes. Helpers sign a user up
 * with a bucket, point a document's sync manager at that bucket, and poll with WaitFor, which also
 * nudges the manager each second as the window's sync command does. Results are read back through
 * Describe, a one-line summary per link. BucketMaxVersion asks the service for its highest stored
 * version, which shows when two documents have stopped pushing. The identity service lives in the
 * shared application zone, so each test sets its own token before it starts a document.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Navigation;
using Linker.Engine.Services;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Update;
using Linker.Online.Model.Shared.User;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Online.Service;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.Tests.Online;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Mapper;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Engine;
using Xunit;

namespace Linker.Tests.Engine.Sync
{
    /// <summary>
    /// Serial with the other engine tests, because the identity token and the stored refresh token
    /// live in the shared zone's services and user settings.
    /// </summary>
    [Collection("Engine")]
    public class DocumentSyncJobTests
    {
        /// <summary>
        /// Waits, asking the document to sync again each second as the window's sync command does
        /// </summary>
        private static void WaitFor(LinkerDocument document, Func<bool> funcDone, Func<string> funcWhat)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!funcDone())
            {
                // The whole wait is capped at 60 seconds, and the failure message is built on
                // every pass so it reports the latest state.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), funcWhat());
                Thread.Sleep(1000);
                // Only an active manager is asked to sync all entities again, so a manager that is
                // not yet started is left alone.
                if (document.LinkSyncManager.IsActive())
                    document.LinkSyncManager.UpdateSyncEntities(SyncEntity.All);
            }
        }

        /// <summary>
        /// Points the document's sync manager at the service and bucket and starts it as the window does
        /// </summary>
        private static void StartSync(LinkerDocument document, string strEndpoint, Guid bucketID)
        {
            // no link checks: the test reaches no host but the stand-in
            document.LinkCheckManager.LinkCheckNewEnabled = document.LinkCheckManager.LinkCheckBackgroundEnabled = document.LinkCheckManager.IconDownloadEnabled = false;
            // The endpoint and bucket are set first, so they are already in place when the service
            // is woken and the document's services start.
            document.LinkSyncManager.RemoteUrl = strEndpoint;
            document.LinkSyncManager.BucketID = bucketID;
            document.LinkSyncManager.WakeService();
            document.StartServices(true);
        }

        /// <summary>
        /// Waits until the document has synced in full intRounds more times, asked as the window's sync command does
        /// </summary>
        private static void SyncRounds(LinkerDocument document, int intRounds)
        {
            int intPasses = 0;
            // One pass is counted each time the state changes to SyncCleanup, taken here as the
            // end of a full round. For example, with intRounds 2 the wait ends at the second
            // cleanup seen after the handler is attached.
            EventHandler handler = (s, e) => { if (document.LinkSyncManager.State == ManagerState.SyncCleanup) Interlocked.Increment(ref intPasses); };
            document.LinkSyncManager.StateChanged += handler;
            WaitFor(document, () => intPasses >= intRounds, () => "the document did not sync again");
            // The handler is removed so that later rounds no longer touch this call's counter.
            document.LinkSyncManager.StateChanged -= handler;
        }

        /// <summary>
        /// Signs a new user in and adds a bucket of theirs
        /// </summary>
        private static async Task<Guid> SignInWithBucket(OnlineServiceHost host)
        {
            // Reading EnvironmentService runs EngineZone's static constructor, which registers the
            // identity service located on the next line.
            _ = EngineZone.EnvironmentService; // the services as the program registers them
            ILinkerIdentityService identity = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();
            // Setting the token makes this new user the one every document's sync signs in as.
            identity.Token = await host.SignUp("ann@example.org");
            using WebLynxSecureClient client = WebLynxSecureClient.Open(host.Endpoint, identity.Token.Identity);
            // Returns the ID of the new bucket "Links", which the tests then pass to StartSync.
            return (await client.Buckets.BucketAdd(new BucketUpdate { Name = "Links" })).ID;
        }

        /// <summary>
        /// Gives "name|folders|tags|note" for a link, with folder and tag names sorted and joined
        /// by commas, or null if the link is absent. For example, A in Reading tagged red with the
        /// note "read later" gives "A|Reading|red|read later", and a link with no folder, tag or
        /// note gives "A renamed|||".
        /// </summary>
        private static string Describe(LinkerDocument document, string strURL)
        {
            LinkEdit link = document.OpenLinkStorage().OpenLink(strURL);
            if (link == null)
                return null;
            // Only each folder's own name is listed, not its path, so a link in Papers/Drafts
            // shows as "Drafts".
            string strFolders = string.Join(",", document.LinkerStorage.LinkFolderStorage.FetchFolders(link.Page.ID).Select(f => f.Name).OrderBy(n => n));
            string strTags = string.Join(",", document.LinkerStorage.LinkTagStorage.FetchTags(link.Page.ID).Select(t => t.Name).OrderBy(n => n));
            // A null note result leaves the last field empty.
            return $"{link.Page.Name}|{strFolders}|{strTags}|{document.OpenLinkStorage().FetchNote(link)?.Note}";
        }

        /// <summary>
        /// The highest version among the bucket's links, folder pages, tags and tag pages, deletes included
        /// </summary>
        private static async Task<ulong?> BucketMaxVersion(string strEndpoint, Guid bucketID)
        {
            using WebLynxSecureClient client = WebLynxSecureClient.Open(strEndpoint, ZoneApplication.Current.Services.Locate<ILinkerIdentityService>().Token.Identity);
            // There is one accessor per entity kind, each with its V2 serializer; it both writes
            // the request stream and reads the reply stream.
            FileAcessor<LinkKey, LinkData> linkAccessor = new(new LinkSerilaizerV2());
            FileAcessor<LocationKey, FolderPageData> folderPageAccessor = new(new FolderPageSerilaizerV2());
            FileAcessor<Guid, TagData> tagAccessor = new(new TagSerilaizerV2());
            FileAcessor<LocationKey, TagPageData> tagPageAccessor = new(new TagPageSerilaizerV2());
            using MemoryStream links = new(), folderPages = new(), tags = new(), tagPages = new(), noLinks = new(), noFolderPages = new(), noTags = new(), noTagPages = new();
            // Each request is an empty change set, so the calls below push nothing and only read
            // back what the bucket holds.
            linkAccessor.WriteChanges(noLinks, Enumerable.Empty<EntityReference<LinkKey, LinkData>>());
            folderPageAccessor.WriteChanges(noFolderPages, Enumerable.Empty<EntityReference<LocationKey, FolderPageData>>());
            tagAccessor.WriteChanges(noTags, Enumerable.Empty<EntityReference<Guid, TagData>>());
            tagPageAccessor.WriteChanges(noTagPages, Enumerable.Empty<EntityReference<LocationKey, TagPageData>>());
            // The request streams are rewound so each is sent from its start.
            noLinks.Position = noFolderPages.Position = noTags.Position = noTagPages.Position = 0;
            (await client.SynchronisationPassive.LinksSyncChanged(bucketID, noLinks, 0)).CopyTo(links);
            (await client.SynchronisationPassive.FolderPagesSyncChanged(bucketID, noFolderPages, 0)).CopyTo(folderPages);
            (await client.SynchronisationPassive.TagsSyncChanged(bucketID, noTags, 0)).CopyTo(tags);
            (await client.SynchronisationPassive.TagPagesSyncChanged(bucketID, noTagPages, 0)).CopyTo(tagPages);
            // The replies are copied into memory and rewound so that QueryVersionSpan reads them
            // from the start.
            links.Position = folderPages.Position = tags.Position = tagPages.Position = 0;
            // Max over nullable values skips nulls, so the result is null only when all four
            // entity kinds came back empty.
            return new[] { linkAccessor.QueryVersionSpan(links, true).MaxVersion, folderPageAccessor.QueryVersionSpan(folderPages, true).MaxVersion,
                tagAccessor.QueryVersionSpan(tags, true).MaxVersion, tagPageAccessor.QueryVersionSpan(tagPages, true).MaxVersion }.Max();
        }

        [Fact]
        public async Task SignOutDropsTheTokensAndTheStoredRefreshToken()
        {
            _ = EngineZone.EnvironmentService; // the services as the program registers them
            await using OnlineServiceHost host = await OnlineServiceHost.StartAsync();
            ILinkerIdentityService identity = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();
            // The test signs a user up and sets the token, so the identity becomes Authenticated
            // before the logout.
            identity.Token = await host.SignUp("ann@example.org");
            Assert.Equal(IdentityState.Authenticated, identity.State);

            // the login window's logout hands back no tokens, which the main window passes on as an empty set
            identity.Token = new TokenSet();
            // State and identity are checked together: NoUser, and no identity left on the empty
            // token set.
            Assert.Equal((IdentityState.NoUser, null), (identity.State, identity.Token.Identity));
            // The refresh token stored under "Sync/RefreshToken" is cleared as well, not only the
            // in-memory tokens.
            Assert.Empty(ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings.GetValue("Sync/RefreshToken", string.Empty));
        }

        [Fact]
        public async Task RevokedShare_LeavesTheUserSignedIn_AndSyncResumesOnceItIsRestored()
        {
            _ = EngineZone.EnvironmentService; // the services as the program registers them
            await using OnlineServiceHost host = await OnlineServiceHost.StartAsync();
            using WebLynxSecureClient owner = WebLynxSecureClient.Open(host.Endpoint, (await host.SignUp("ann@example.org")).Identity);
            Guid bucketID = (await owner.Buckets.BucketAdd(new BucketUpdate { Name = "Shared" })).ID;
            ILinkerIdentityService identity = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();
            // The second user becomes the signed-in identity, but the bucket is not yet shared
            // with them.
            identity.Token = await host.SignUp("bob@example.org");

            // the bucket is not shared with the user: the bucket fetch after the sign-in is refused
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            // One stored link gives the sync something to push once the share is granted.
            Document.DocumentJobTests.AddLink(document, "http://example.com/a", "A");
            StartSync(document, host.Endpoint, bucketID);
            WaitFor(document, () => document.LinkSyncManager.State == ManagerState.InitializingFail, () => "the refused bucket did not stop the sync: " + document.LinkSyncManager.State);
            // A refused bucket does not sign the user out: the state stays Authenticated and the
            // refresh token stays stored.
            Assert.Equal(IdentityState.Authenticated, identity.State);
            Assert.NotEmpty(ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings.GetValue("Sync/RefreshToken", string.Empty));

            // The bucket is shared with update rights, so the second user may both read and push.
            await owner.Buckets.BucketShare(bucketID, new List<LynxUserShare> { new LynxUserShare { Email = "bob@example.org", AllowUpdate = true } });
            // The service is woken again after the failed start, so the sync can begin over.
            document.LinkSyncManager.WakeService();
            WaitFor(document, () => document.LinkSyncManager.State == ManagerState.Synchronised, () => "the sync did not resume: " + document.LinkSyncManager.State);
            // No link waits to be pushed, so link A reached the bucket after the share.
            using (var sync = document.LinkerStorage.CreateSync())
                Assert.Empty(sync.LinkStorage.SyncPushFetch(500));
        }

        [Fact]
        public async Task FoldersAndTagsMadeInTheEditLinkWindow_ReachTheOtherDocumentWithTheirPlacements()
        {
            await using OnlineServiceHost host = await OnlineServiceHost.StartAsync();
            Guid bucketID = await SignInWithBucket(host);
            using LinkerDocument first = DocumentMacros.CreateDocument(EngineZone.NewPath());
            // Two links are added so the second document can be checked for receiving both.
            Document.DocumentJobTests.AddLink(first, "http://example.com/a", "A");
            Document.DocumentJobTests.AddLink(first, "http://example.com/b", "B");
            StartSync(first, host.Endpoint, bucketID);
            WaitFor(first, () => first.LinkSyncManager.State == ManagerState.Synchronised, () => "the first document did not sync");
            using LinkerDocument second = DocumentMacros.CreateDocument(EngineZone.NewPath());
            // a handler of EntitiesSynced may wait on a thread that asks the sync state
            ConcurrentQueue<bool> answered = new ConcurrentQueue<bool>();
            // Each raise of EntitiesSynced enqueues whether a read of State on another thread
            // finished within five seconds. If the raising thread blocked that read, Wait would
            // time out and enqueue false.
            second.LinkSyncManager.EntitiesSynced += (s, e) => answered.Enqueue(Task.Run(() => second.LinkSyncManager.State).Wait(TimeSpan.FromSeconds(5)));
            StartSync(second, host.Endpoint, bucketID);
            // The test waits until the second document holds both links before changing their
            // placements in the first.
            WaitFor(second, () => second.OpenLinkStorage().FetchCount() == 2, () => "the second document did not receive the links");

            // the Edit Link window's save in a folder source and in a tags source, each queuing what its refresh maps to
            foreach ((string strURL, SourceType sourceType, string strName) in new[] { ("http://example.com/a", SourceType.Folder, "Drafts"), ("http://example.com/b", SourceType.Tags, "Final") })
            {
                // Each change is made through a ContextLink over the first document's stored link,
                // as the Edit Link window does.
                ContextLink context = new ContextLink(new ContextLocation(first.LinkerStorage), first.OpenLinkStorage().OpenLink(strURL));
                // A goes to Papers/Drafts and B to Papers/Final, so each ends in a new folder
                // under a new parent.
                context.SetFolderPaths(new[] { "Papers/" + strName }, true);
                // a new tag's colour is drawn from WPF's, which does not run here, so the tag is made first
                first.LinkerStorage.TagStorage.AddItem(Tag.Create(strName.ToLower(), 1));
                context.SetTagNames(new[] { strName.ToLower() }, true);
                context.UpdateLocations();
                // The entity to sync comes from the links display for this link's source, Folder
                // for A and Tags for B, as that view's refresh would ask for it.
                first.LinkSyncManager.UpdateSyncEntities(DisplayElements.Links.ToSyncEntity(sourceType));
            }
            // Each entry is the expected summary: name, leaf folder name, lower-case tag and an
            // empty note.
            string[] astrPlaced = { "A|Drafts|drafts|", "B|Final|final|" };
            Func<LinkerDocument, string[]> funcPlaced = document => new[] { Describe(document, "http://example.com/a"), Describe(document, "http://example.com/b") };
            WaitFor(second, () => funcPlaced(second).SequenceEqual(astrPlaced), () => "the placements did not arrive: " + string.Join(", ", funcPlaced(second)));
            // Two more full rounds on each document follow, so the checks below show that later
            // syncs keep the placements instead of reverting them.
            SyncRounds(second, 2);
            SyncRounds(first, 2);
            Assert.Equal(astrPlaced, funcPlaced(first));
            Assert.Equal(astrPlaced, funcPlaced(second));
            // At least one EntitiesSynced must have been raised, and every state read within it
            // must have returned in time.
            Assert.True(!answered.IsEmpty && answered.All(b => b), "a handler of EntitiesSynced could not read the sync state");
        }

        [Fact]
        public async Task LinksFoldersTagsAndNotesReachASecondDocumentAndChangesComeBack()
        {
            // Both paths are made before the host starts, so each document gets its own folder.
            string strFirst = EngineZone.NewPath(), strSecond = EngineZone.NewPath();
            await using OnlineServiceHost host = await OnlineServiceHost.StartAsync();
            Guid bucketID = await SignInWithBucket(host);

            using LinkerDocument first = DocumentMacros.CreateDocument(strFirst);
            // A is placed in Reading, tagged red and given a note, while B stays plain and blue
            // stays an unused tag, so each kind of entity travels.
            Folder reading = first.LinkerStorage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Reading"));
            Tag red = first.LinkerStorage.TagStorage.AddItem(Tag.Create("red", 1));
            Tag blue = first.LinkerStorage.TagStorage.AddItem(Tag.Create("blue", 2));
            Document.DocumentJobTests.AddLink(first, "http://example.com/a", "A");
            Document.DocumentJobTests.AddLink(first, "http://example.com/b", "B");
            LinkEdit linkA = first.OpenLinkStorage().OpenLink("http://example.com/a");
            first.LinkerStorage.LinkFolderStorage.UpdateFolders(linkA.Page.ID, new[] { reading.ID }, true);
            first.LinkerStorage.LinkTagStorage.UpdateTags(linkA.Page.ID, new[] { red.ID }, true);
            first.OpenLinkStorage().UpdateNote(linkA, "read later");
            StartSync(first, host.Endpoint, bucketID);
            WaitFor(first, () => first.LinkSyncManager.State == ManagerState.Synchronised, () => "the first document did not sync");

            using LinkerDocument second = DocumentMacros.CreateDocument(strSecond);
            StartSync(second, host.Endpoint, bucketID);
            // The second document must hold both links and show A exactly as the first placed it.
            WaitFor(second, () => second.OpenLinkStorage().FetchCount() == 2 && Describe(second, "http://example.com/a") == "A|Reading|red|read later",
                () => "the second document did not receive the links: " + Describe(second, "http://example.com/a"));

            // a rename, a new note, a delete from the folder view, a tag taken off and a delete in the second reach the first;
            // A is left in no folder and with no tag, so no link counts
            LinkEdit linkSecond = second.OpenLinkStorage().OpenLink("http://example.com/a");
            linkSecond.Page.Name = "A renamed";
            second.OpenLinkStorage().SaveLink(linkSecond);
            second.OpenLinkStorage().UpdateNote(linkSecond, "done");
            // The delete from the folder view removes A only from Reading; A itself stays, as the
            // later summary "A renamed|||done" shows.
            second.LinkerStorage.CreateLinkViewUpdateFolder(reading).DeleteLink(new LinkURL("http://example.com/a"));
            second.LinkerStorage.LinkListTagStorage.ClearTag(new[] { new LinkURL("http://example.com/a") }, red.ID);
            second.OpenLinkStorage().DeleteLink(second.OpenLinkStorage().OpenLink("http://example.com/b"));
            // Deleting the unused tag blue checks that a tag delete with no links attached still
            // syncs.
            second.LinkerStorage.TagStorage.DeleteItem(second.LinkerStorage.TagStorage.GetItem(blue.ID));
            // All entities are asked for at once, so every change made above is pushed in one
            // request.
            second.LinkSyncManager.UpdateSyncEntities(SyncEntity.All);
            WaitFor(first, () => first.OpenLinkStorage().FetchCount() == 0 && !first.LinkerStorage.TagStorage.FetchAll().Any(t => t.ID == blue.ID) && Describe(first, "http://example.com/a") == "A renamed|||done",
                () => "the change did not reach the first document: " + Describe(first, "http://example.com/a"));

            // both settle: a delete pulled back is not pushed again, so the bucket's versions stop rising
            ulong? ulngSettled = await BucketMaxVersion(host.Endpoint, bucketID);
            // If either document were still pushing, some version in the bucket would exceed
            // ulngSettled after this three-second pause.
            Thread.Sleep(3000);
            Assert.Equal(ulngSettled, await BucketMaxVersion(host.Endpoint, bucketID));

            // the bucket is gone: the service's error reply stops the sync and the change stays waiting to be pushed
            using (WebLynxSecureClient client = WebLynxSecureClient.Open(host.Endpoint, ZoneApplication.Current.Services.Locate<ILinkerIdentityService>().Token.Identity))
                await client.Buckets.BucketDelete(bucketID);
            linkA = first.OpenLinkStorage().OpenLink("http://example.com/a");
            // The rename is made after the bucket is deleted, so it cannot be pushed.
            linkA.Page.Name = "A offline";
            first.OpenLinkStorage().SaveLink(linkA);
            // Only links are asked for, which is enough to reach the deleted bucket and get its
            // error reply.
            first.LinkSyncManager.UpdateSyncEntities(SyncEntity.Link);
            WaitFor(first, () => first.LinkSyncManager.State == ManagerState.InitializingFail, () => "the error reply did not stop the sync: " + first.LinkSyncManager.State);
            using (var sync = first.LinkerStorage.CreateSync())
                Assert.Contains("A offline", sync.LinkStorage.SyncPushFetch(500).Select(l => l.Page_Name));
        }
    }
}

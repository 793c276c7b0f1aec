/*
 * Runs account, bucket and tag synchronisation scenarios through the open and secure clients
 * against an online service hosted in process. xUnit creates one instance per test, and
 * IAsyncLifetime starts a new service with its own data folder in InitializeAsync and disposes it
 * after the test. So every test begins with no users or buckets. SyncTags is the round-trip
 * helper: it serialises the pushed tags, sends them with the version to read from, and parses the
 * reply into updates and deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Model.Shared.Update;
using Linker.Online.Model.Shared.User;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Online.Service;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.REST.Client.Errors.Mapped;
using Xunit;

namespace Linker.Tests.Online
{
    /// <summary>
    /// Accounts, buckets and sync through 003's clients against the stand-in of the online service.
    /// </summary>
    public class OnlineServiceTests : IAsyncLifetime
    {
        /// <summary>
        /// Set in InitializeAsync and disposed in DisposeAsync; null until the first has run.
        /// </summary>
        private OnlineServiceHost _host;
        private string _endpoint;

        public async Task InitializeAsync()
        {
            _host = await OnlineServiceHost.StartAsync();
            _endpoint = _host.Endpoint;
        }

        public async Task DisposeAsync()
        {
            await _host.DisposeAsync();
        }

        private Task<TokenSet> SignUp(string email) => _host.SignUp(email);

        [Fact]
        public async Task RegisteredUserLogsInAndRefreshesAndAWrongPasswordIsRefused()
        {
            TokenSet tokens = await SignUp("ann@example.org");
            // The identity token decodes locally to the registered email.
            Assert.Equal("ann@example.org", tokens.Identity.DeTokenize().ClaimantCode);

            using WebLynxOpenClient open = WebLynxOpenClient.Open(_endpoint);
            // A refresh token gives a new identity for the same claimant.
            TokenSet refreshed = await open.User.Refresh(tokens.Refresh);
            Assert.Equal("ann@example.org", refreshed.Identity.DeTokenize().ClaimantCode);
            using WebLynxSecureClient secure = WebLynxSecureClient.Open(_endpoint, refreshed.Identity);
            Assert.Empty(await secure.Buckets.BucketsList());

            // A wrong password raises UnauthorizedException, with ACCESSDENIED as the code of its
            // first error entry.
            UnauthorizedException error = await Assert.ThrowsAsync<UnauthorizedException>(() =>
                open.User.Login(new LynxUserIdentification { Email = "ann@example.org", Password = "wrong" }));
            Assert.Equal("ACCESSDENIED", error.ErrorEntries[0].Code);
        }

        [Fact]
        public async Task BucketIsAddedRenamedSharedAndDeleted()
        {
            using WebLynxSecureClient ann = WebLynxSecureClient.Open(_endpoint, (await SignUp("ann@example.org")).Identity);
            using WebLynxSecureClient bob = WebLynxSecureClient.Open(_endpoint, (await SignUp("bob@example.org")).Identity);

            Bucket added = await ann.Buckets.BucketAdd(new BucketUpdate { Name = "Links" });
            Bucket renamed = await ann.Buckets.BucketUpdate(added.ID, new BucketUpdate { Name = "Reading" });
            // Renaming keeps the ID, and the creator holds the OWNER role alone.
            Assert.Equal((added.ID, "Reading", "OWNER"), (renamed.ID, renamed.Name, renamed.Roles.Single()));
            Assert.Equal("Reading", Assert.Single(await ann.Buckets.BucketsList()).Name);
            Assert.Empty(await bob.Buckets.BucketsList());

            // Sharing with AllowUpdate gives the second user the UPDATE role rather than OWNER.
            await ann.Buckets.BucketShare(added.ID, new List<LynxUserShare> { new() { Email = "bob@example.org", AllowUpdate = true } });
            Assert.Equal("bob@example.org", Assert.Single(await ann.Buckets.BucketListShares(added.ID)).Email);
            Bucket shared = Assert.Single(await bob.Buckets.BucketsList());
            Assert.Equal((added.ID, "UPDATE"), (shared.ID, shared.Roles.Single()));
            // A user holding only UPDATE cannot delete; the refusal surfaces as ServerException.
            await Assert.ThrowsAsync<ServerException>(() => bob.Buckets.BucketDelete(added.ID));

            await ann.Buckets.BucketDelete(added.ID);
            Assert.Empty(await ann.Buckets.BucketsList());
            // Deletion by the owner removes the bucket from the shared user's list too.
            Assert.Empty(await bob.Buckets.BucketsList());
        }

        private static async Task<(List<EntityReference<Guid, TagData>> Updates, List<EntityDelete<Guid>> Deletes)> SyncTags(
            WebLynxSecureClient client, Guid bucketId, ulong readFrom, params EntityReference<Guid, TagData>[] push)
        {
            // One accessor both writes the push and parses the reply, so both directions use the
            // same tag format.
            FileAcessor<Guid, TagData> accessor = new(new TagSerilaizerV2());
            using MemoryStream pushed = new();
            accessor.WriteChanges(pushed, push);
            // Rewound so the client sends the pushed bytes from the start. received is rewound for
            // the same reason before parsing.
            pushed.Position = 0;

            using Stream reply = await client.SynchronisationPassive.TagsSyncChanged(bucketId, pushed, readFrom);
            using MemoryStream received = new();
            reply.CopyTo(received);
            received.Position = 0;
            List<EntityReference<Guid, TagData>> updates = new();
            List<EntityDelete<Guid>> deletes = new();
            accessor.ExtractChanges(received, updates, deletes);
            return (updates, deletes);
        }

        [Fact]
        public async Task TagsPushedByOneClientReachASecondAndItsDeleteComesBack()
        {
            string identity = (await SignUp("ann@example.org")).Identity;
            using WebLynxSecureClient first = WebLynxSecureClient.Open(_endpoint, identity);
            using WebLynxSecureClient second = WebLynxSecureClient.Open(_endpoint, identity);
            Guid bucketId = (await first.Buckets.BucketAdd(new BucketUpdate { Name = "Sync" })).ID;
            Guid red = Guid.NewGuid(), blue = Guid.NewGuid();

            // Two new tags pushed in one call come back with server versions 1 and 2.
            var pushed = await SyncTags(first, bucketId, 1,
                new() { ID = red, Entity = new TagData { Name = "red", DisplayColor = 1 } },
                new() { ID = blue, Entity = new TagData { Name = "blue", DisplayColor = 2 } });
            Assert.Equal(new ulong[] { 1, 2 }, pushed.Updates.Select(tag => tag.ServerVersion).OrderBy(v => v));

            // Reading from 0 returns every tag in the bucket.
            var fetched = await SyncTags(second, bucketId, 0);
            Assert.Equal(new[] { "blue", "red" }, fetched.Updates.Select(tag => tag.Entity.Name).OrderBy(n => n));
            ulong redVersion = fetched.Updates.Single(tag => tag.ID == red).ServerVersion;
            ulong blueVersion = fetched.Updates.Single(tag => tag.ID == blue).ServerVersion;

            // A reference with an ID and server version but no Entity deletes red, as the pull
            // below confirms.
            await SyncTags(second, bucketId, 3, new EntityReference<Guid, TagData> { ID = red, ServerVersion = redVersion });
            // Reading from 3 returns the delete only, with no update for blue.
            var pulled = await SyncTags(first, bucketId, 3);
            Assert.Empty(pulled.Updates);
            Assert.Equal(red, Assert.Single(pulled.Deletes).ID);

            BlockVersion versions = await first.SynchronisationPassive.TagsGetVersion(bucketId);
            // After red's delete, the minimum, check and maximum versions all equal blue's
            // version.
            Assert.Equal((blueVersion, blueVersion, blueVersion), (versions.MinVersion, versions.CheckVersion, versions.MaxVersion));
        }
    }
}

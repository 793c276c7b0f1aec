/*
 * Tag entities written through one store are read back through fresh store objects over the same
 * folder, so every read goes through the files on disk. Each test object gets its own temporary
 * root, and Dispose deletes it. The first test checks that updates and deletes come back with
 * their server versions. The second alters one byte of the data file and expects reading to fail
 * with a corruption error.
 */
using System;
using System.IO;
using System.Linq;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Errors;
using WelmeLio.Core.IO.SyncStore.Specific;
using Xunit;

namespace Linker.Tests.SyncStore
{
    public class FileStoreTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("linker-store-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Every call builds a new store on the same root and bucket, so no cached state links a
        /// write to the reads that follow it.
        /// </summary>
        private FileStore<Guid, TagData> OpenStore() =>
            new(new BinaryStorageFile(_root, "bucket"), new TagSerilaizerV2());

        private static EntityReference<Guid, TagData> Tag(Guid id, ulong version, string name) =>
            new() { ID = id, ServerVersion = version, Entity = new TagData { Name = name, DisplayColor = 7 } };

        [Fact]
        public void ChangesComeBackWithTheirVersions()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid();
            FileStore<Guid, TagData> store = OpenStore();
            store.PutChanges(new[] { Tag(a, 0, "alpha"), Tag(b, 0, "beta") }, new EntityDelete<Guid>[0]);

            var update = Tag(a, 1, "alpha 2");
            var delete = new EntityDelete<Guid> { ID = b, ServerVersion = 2 };
            store.PutChanges(new[] { update }, new[] { delete });

            // Four records are written (a and b at version 0, a at 1, b deleted at 2), but only
            // two changes come back, one per ID. a comes back as its update at version 1, and b as
            // a delete at version 2 with a null entity.
            var changes = OpenStore().FetchChanges(3).ToDictionary(e => e.ID);
            Assert.Equal(2, changes.Count);
            Assert.Equal((delete.ServerVersion, (TagData)null), (changes[b].ServerVersion, changes[b].Entity));
            Assert.Equal((update.ServerVersion, "alpha 2", 7), (changes[a].ServerVersion, changes[a].Entity.Name, changes[a].Entity.DisplayColor));
            // FetchCurrent leaves out the deleted b and gives a in its updated state.
            Assert.Equal("alpha 2", Assert.Single(OpenStore().FetchCurrent()).Entity.Name);
        }

        [Fact]
        public void CorruptRecordIsReportedAsCorrupt()
        {
            OpenStore().PutChanges(new[] { Tag(Guid.NewGuid(), 0, "alpha") }, new EntityDelete<Guid>[0]);
            string data = Directory.GetFiles(Path.Combine(_root, "bucket"), "*.data").Single();
            byte[] bytes = File.ReadAllBytes(data);
            // This overwrites the last byte equal to 'a' in the data file, so the stored record no
            // longer matches what was written.
            int at = Array.LastIndexOf(bytes, (byte)'a');
            bytes[at] = (byte)'o';
            File.WriteAllBytes(data, bytes);

            // ToList forces the lazy enumeration, so the read and its exception happen inside
            // Assert.Throws.
            Assert.Throws<DataCorruptException>(() => OpenStore().FetchCurrent().ToList());
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Persistence.Storage;
using Xunit;

namespace Linker.Tests.Storage
{
    public class DocumentStorageTests
    {
        [Fact]
        public void CreateCloseReopen_KeepsTablesAndData()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                var link = storage.LinkEditStorage.OpenCreateLink("http://example.com/a/page.html?x=1", out bool bCreated);
                link.Page.Name = "A page";
                storage.LinkEditStorage.SaveLink(link);
                Folder folder = storage.FolderStorage.AddItem(KnownFolder.Home, Folder.Create(KnownFolder.Home, "Work"));
                storage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { folder.ID }, false);
                doc.Close();

                Assert.True(File.Exists(doc.FileName));
                storage = doc.Open();
                var linkBack = storage.LinkEditStorage.OpenLink("http://example.com/a/page.html?x=1");
                Assert.True(bCreated);
                Assert.NotNull(linkBack);
                Assert.Equal("A page", linkBack.Page.Name);
                Assert.Equal("Work", storage.FolderStorage.GetItem(folder.ID).Name);
                Assert.Equal(new[] { folder.ID }, storage.LinkFolderStorage.FetchFolderIDs(link.Page.ID).ToArray());
                doc.Close();
            }
        }
    }
}

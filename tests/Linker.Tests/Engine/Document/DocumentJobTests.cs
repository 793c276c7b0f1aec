/*
 * Tests of a document's life on disk. They cover creating, reopening and closing a document,
 * settings that travel with it, and the free edition's limits on size and saving. They also cover
 * the link count delivered to a window and the cached copy that an open document keeps and that
 * can be restored after a crash. AddLink is also used by LandingZoneJobTests as the common way to
 * add a named link filed in Home. Several steps look at files in LocalFileHandle.CacheDirectory,
 * and the "Engine" collection keeps these tests from running alongside the other engine tests.
 */
using System;
using System.IO;
using System.Linq;
using Linker.Engine.Document;
using Linker.Engine.Document.FileCache;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Settings;
using Xunit;

namespace Linker.Tests.Engine.Document
{
    [Collection("Engine")]
    public class DocumentJobTests
    {
        /// <summary>
        /// Creates or opens the link, names it, saves it and files it in Home. It is internal so
        /// LandingZoneJobTests can use it.
        /// </summary>
        internal static void AddLink(LinkerDocument document, string strURL, string strName)
        {
            LinkEdit link = document.OpenLinkStorage().OpenCreateLink(strURL, out _);
            link.Page.Name = strName;
            document.OpenLinkStorage().SaveLink(link);
            document.LinkerStorage.LinkFolderStorage.UpdateFolders(link.Page.ID, new[] { KnownFolder.Home }, false);
        }

        /// <summary>
        /// Opens the file as a fresh document, so the answer reflects what was written to disk and
        /// not a live document.
        /// </summary>
        private static bool HasLink(string strPath, string strURL)
        {
            using LinkerDocument document = DocumentMacros.OpenDocument(strPath);
            return document.OpenLinkStorage().OpenLink(strURL) != null;
        }

        [Fact]
        public void NewDocumentWithSettings_IsWrittenBackOnCloseOnlyWhenTheFreeEditionMaySave()
        {
            string strPath = EngineZone.NewPath();
            Setting settingApp = new Setting();
            settingApp.SetValue("LinkCheck/BackgroundLapse", 3);
            settingApp.SetValue("LinkCheck/NewEnabled", false);

            LinkerDocument document = DocumentMacros.CreateDocument(strPath);
            document.InitialiseDefaultSettings(settingApp);
            AddLink(document, "http://example.com/a", "A");
            Assert.Equal(1, EngineZone.FetchCount(document));
            Assert.False(document.LargeStart);
            Assert.True(document.CanSave());
            // Creating a document again at a path in use gives null.
            Assert.Null(DocumentMacros.CreateDocument(strPath));

            // pushed into the running checker, then saved with the document on close
            settingApp.SetValue("LinkCheck/BackgroundLapse", 7);
            // ApplySettings reaches the running LinkCheckManager, where a lapse of 7 becomes seven
            // days.
            document.ApplySettings(settingApp);
            Assert.Equal(TimeSpan.FromDays(7), document.LinkCheckManager.LinkCheckBackgroundLapse);
            Assert.False(document.LinkCheckManager.LinkCheckNewEnabled);
            document.Close();
            // Closing leaves no doc-* files in the cache folder.
            Assert.Empty(Directory.GetFiles(LocalFileHandle.CacheDirectory, "doc-*"));

            using (LinkerDocument reopened = DocumentMacros.OpenDocument(strPath))
            {
                Assert.Equal(7, reopened.GetSetting("LinkCheck/BackgroundLapse", 0));
                // Sync/Enabled was never set here, yet it reads true against a default of false,
                // so a value came in through InitialiseDefaultSettings.
                Assert.True(reopened.GetSetting("Sync/Enabled", false));
                Assert.Equal(TimeSpan.FromDays(7), reopened.LinkCheckManager.LinkCheckBackgroundLapse);
                Assert.NotNull(reopened.OpenLinkStorage().OpenLink("http://example.com/a"));
                // closed before its size is known: the free edition keeps nothing
                AddLink(reopened, "http://example.com/b", "B");
            }
            // The link added during the second open is absent on the third, so that session was
            // not written back.
            Assert.False(HasLink(strPath, "http://example.com/b"));
            // Opening a path with no file gives null.
            Assert.Null(DocumentMacros.OpenDocument(strPath + ".missing"));
        }

        [Fact]
        public void LargeDocument_IsReadOnlyAndUnsavedForTheFreeEdition()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            // All adds run inside the scope that EnterLargeLinkUpdate returns, which ends when it
            // is disposed.
            using (document.LinkerStorage.EnterLargeLinkUpdate())
                for (int intIndex = 0; intIndex <= 500; intIndex++)
                    AddLink(document, "http://example.com/" + intIndex, "Page " + intIndex);

            // The loop runs 0..500 inclusive, which gives 501 links, and this count sets
            // LargeStart.
            Assert.Equal(501, EngineZone.FetchCount(document));
            Assert.True(document.LargeStart);
            Assert.False(document.CanUpdate());
            Assert.False(document.CanSave());
        }

        [Fact]
        public void LinkCount_AskedForByTheTaskCompleteHandler_ArrivesOnTheWindowAfterEachOfManyAdds()
        {
            // The window side that receives counts is started before the document is created.
            EngineZone.StartOnWindow();
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            for (int intCount = 1; intCount <= 1000; intCount++)
            {
                AddLink(document, "http://example.com/" + intCount, "Page " + intCount);
                // The count has to match after every add, not just at the end: 1000 rounds of
                // adding and fetching.
                Assert.Equal(intCount, EngineZone.FetchCount(document, true));
            }
        }

        [Fact]
        public void CachedCopy_OfAnOpenDocumentIsKept_OneLeftByACrashIsFoundAndRestored()
        {
            // The file name gives the cache files the crashed-*.cached pattern searched below.
            string strPath = EngineZone.NewPath("crashed.linker");
            using (LinkerDocument document = DocumentMacros.CreateDocument(strPath))
            {
                // The first open creates an empty file and closes it, so the second open works on
                // an existing document.
                Assert.Equal(0, EngineZone.FetchCount(document));
            }
            // A holding folder outside the cache keeps the copies made while the document is open
            // until it has closed.
            string strSaved = Path.Combine(EngineZone.Root, "crash");
            Directory.CreateDirectory(strSaved);
            using (LinkerDocument document = DocumentMacros.OpenDocument(strPath))
            {
                AddLink(document, "http://example.com/kept", "Kept");
                // a second start knows nothing of this open document: its copy is neither offered nor cleared
                Assert.DoesNotContain(LocalFileHandle.FetchExisting(strName => false), o => o.OriginalFileName == strPath);
                // what a crash leaves: the cached copy and its meta file
                string strCached = Assert.Single(Directory.GetFiles(LocalFileHandle.CacheDirectory, "crashed-*.cached"));
                // The copy is taken while the document is open and already holds the new link.
                File.Copy(strCached, Path.Combine(strSaved, Path.GetFileName(strCached)));
                // The meta file holds the original path, which FetchExisting reports as
                // OriginalFileName.
                File.WriteAllText(Path.Combine(strSaved, Path.GetFileName(Path.ChangeExtension(strCached, ".meta"))), strPath);
            }
            // The files are moved back only after close, so they stay in the cache folder as a
            // crash would leave them.
            foreach (string strFile in Directory.GetFiles(strSaved))
                File.Move(strFile, Path.Combine(LocalFileHandle.CacheDirectory, Path.GetFileName(strFile)));

            // A filter that returns true for the path leaves its copy out of the list.
            Assert.DoesNotContain(LocalFileHandle.FetchExisting(strName => strName == strPath), o => o.OriginalFileName == strPath);
            // With a filter that rejects every name, the copy is offered exactly once.
            LocalFileHandle handle = Assert.Single(LocalFileHandle.FetchExisting(strName => false), o => o.OriginalFileName == strPath);
            Assert.True(handle.CacheFileGood);
            Assert.True(handle.CanRestore);
            // After restoring, the link is in the file at the original path and the copy is no
            // longer offered, as the next two checks show.
            handle.RestoreCachedCopy();

            Assert.True(HasLink(strPath, "http://example.com/kept"));
            Assert.DoesNotContain(LocalFileHandle.FetchExisting(strName => false), o => o.OriginalFileName == strPath);
        }
    }
}

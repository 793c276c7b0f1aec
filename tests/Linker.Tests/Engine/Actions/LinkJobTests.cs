/*
 * Runs the per-link update and read jobs on a fresh document. Rating, note, tags and stored page
 * content are written through AsyncUpdate, read back through AsyncRead and then cleared again. A
 * second fact moves a link between folders and then deletes it from a folder view. Every job is
 * awaited with EngineZone.Run, so each assertion sees a finished result.
 */
using System.Linq;
using Linker.Engine.Actions.Read;
using Linker.Engine.Actions.Update.Links;
using Linker.Engine.Actions.Update.LinksContent;
using Linker.Engine.Document;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.Tests.Engine.Document;
using Xunit;

namespace Linker.Tests.Engine.Actions
{
    [Collection("Engine")]
    public class LinkJobTests
    {
        /// <summary>
        /// These are shared read-only URLs. Each fact builds its own document, so A, B and C name
        /// links only within that document.
        /// </summary>
        private static readonly LinkURL A = new LinkURL("http://example.com/a"), B = new LinkURL("http://example.com/b"), C = new LinkURL("http://example.com/c");

        [Fact]
        public void RatingNoteTagsContent_AreSetThroughTheUpdaterAndReadThroughTheReader()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            DocumentJobTests.AddLink(document, A.URL, "A");
            DocumentJobTests.AddLink(document, B.URL, "B");
            Tag red = document.LinkerStorage.TagStorage.AddItem(Tag.Create("Red", 1));

            // Sets a rating of 4 on A, which is read back below through FetchLink.
            EngineZone.Run<UpdateLinkRatingResult>(done => document.AsyncUpdate.StartUpdateLinkRating(new[] { A }, true, 4, done));
            // The note object is built from the link as opened from storage, then written by the
            // note job.
            LinkNote note = new LinkNote(document.OpenLinkStorage().OpenLink(A.URL)) { Note = "Read later" };
            EngineZone.Run<UpdateLinkNoteResult>(done => document.AsyncUpdate.StartUpdateLinkNote(note, done));
            // Tags both A and B with Red, which is why the tag's page count read below is 2.
            EngineZone.Run<UpdateLinkTagsResult>(done => document.AsyncUpdate.StartUpdateLinkTags(new[] { A, B }, new[] { red }, true, done));
            // Content is written directly on the link storage rather than through a job, and the
            // fetch-content job must then find it.
            document.OpenLinkStorage().UpdateContent(A, "<p>stored page</p>");
            Assert.True(document.OpenLinkStorage().FetchContent(A).HaveContent);
            Assert.Contains("stored page", EngineZone.Run<FetchContentResult>(done => document.AsyncRead.StartFetchContent(new() { A }, done)).ContentDocument);

            FetchLinkResult link = EngineZone.Run<FetchLinkResult>(done => document.AsyncRead.StartFetchLink(A, true, done));
            Assert.Equal(4, link.Link.Page.Rating);
            Assert.Equal("Red", Assert.Single(link.ListTags).Name);
            Assert.Equal("Read later", EngineZone.Run<FetchNotesResult>(done => document.AsyncRead.StartFetchNotes(new() { A }, done)).Notes.Single().Note);
            // Returns the note and the tags together, and A has exactly one tag, Red.
            FecthLinkEditResult edit = EngineZone.Run<FecthLinkEditResult>(done => document.AsyncRead.StartFecthLinkEdit(A, true, false, done));
            Assert.Equal(("Read later", "Red"), (edit.PageNote.Note, edit.ListTags.Single()));
            // Tags is keyed by tag ID, and PageCount counts the requested links that carry the
            // tag: A and B give 2.
            Assert.Equal(2, EngineZone.Run<FetchTagsResult>(done => document.AsyncRead.StartFetchTags(new() { A, B }, done)).Tags[red.ID].PageCount);

            // Each delete job clears one kind of data on the listed links: tags on B, then note
            // and content on A.
            EngineZone.Run<DeleteLinksTagsResult>(done => document.AsyncUpdate.StartDeleteLinksTags(new[] { B }, done));
            EngineZone.Run<DeleteLinksNotesResult>(done => document.AsyncUpdate.StartDeleteLinksNotes(new[] { A }, done));
            EngineZone.Run<DeleteLinksContentResult>(done => document.AsyncUpdate.StartDeleteLinksContent(new ILinkIDEquate[] { A }, done));
            // A null rating clears it, as the Null check on Page.Rating below shows.
            EngineZone.Run<UpdateLinkRatingResult>(done => document.AsyncUpdate.StartUpdateLinkRating(new[] { A }, true, null, done));

            Assert.Empty(EngineZone.Run<FetchTagsResult>(done => document.AsyncRead.StartFetchTags(new() { B }, done)).Tags);
            // Notes may hold null entries, so the check tolerates them and fails only on a note
            // that still has text.
            Assert.DoesNotContain(EngineZone.Run<FetchNotesResult>(done => document.AsyncRead.StartFetchNotes(new() { A }, done)).Notes, o => o?.HaveNote == true);
            // FetchContent may return null after the delete, and that counts as no content here.
            Assert.False(document.OpenLinkStorage().FetchContent(A)?.HaveContent == true);
            Assert.Null(document.OpenLinkStorage().OpenLink(A.URL).Page.Rating);
        }

        [Fact]
        public void LinksMovedBetweenFoldersThenDeletedFromTheView()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            ContextLocation location = new ContextLocation(document.LinkerStorage);
            Folder inbox = location.GetFolder("Inbox", true), work = location.GetFolder("Work/Current", true);
            DocumentJobTests.AddLink(document, C.URL, "C");
            long lngC = document.OpenLinkStorage().OpenLink(C.URL).Page.ID;
            // C starts filed in Inbox.
            document.LinkerStorage.LinkFolderStorage.UpdateFolders(lngC, new[] { inbox.ID }, true);

            // Moving from Inbox to Work/Current replaces C's Inbox membership with Work/Current.
            EngineZone.Run<LinksMoveFolderResult>(done => document.AsyncUpdate.StartMoveLinks("Inbox", "Work/Current", new[] { C }, true, false, done));
            Assert.Equal(new[] { work.ID }, document.LinkerStorage.LinkFolderStorage.FetchFolderIDs(lngC).ToArray());

            // Deleting from the Work/Current selection removes C's last folder membership, and
            // EngineZone.FetchCount then reports zero.
            EngineZone.Run<LinksDeleteResult>(done => document.AsyncUpdate.StartDeleteLinks(new SourceSelection(work, "Work/Current"), new[] { C }, done));
            Assert.Empty(document.LinkerStorage.LinkFolderStorage.FetchFolderIDs(lngC));
            Assert.Equal(0, EngineZone.FetchCount(document));
        }
    }
}

/*
 * The import job is run on an Outlook folder path. It must return the links from an HTML mail in
 * that folder and from a plain-text mail in its subfolder. The Outlook content is set up through
 * interop in a store with a unique name, so runs do not see each other's mails.
 */
using System;
using System.Linq;
using System.Threading;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using WelmeLio.Core.Architecture.Interface;
using Xunit;
using OL = Microsoft.Office.Interop.Outlook;

namespace Linker.Tests.Windows
{
    public class OutlookImportTests
    {
        [Fact]
        public void OutlookFolderImportGivesTheLinksOfItsMailsAndSubfolders()
        {
            // Fill the stand-in Outlook with a store of its own.
            string strStore = "Store " + Guid.NewGuid().ToString("N");
            OL.MAPIFolder olInbox = new OL.ApplicationClass().GetNamespace("MAPI").Folders.Add(strStore).Folders.Add("Inbox");
            OL.MailItem olHtml = (OL.MailItem)olInbox.Items.Add(OL.OlItemType.olMailItem);
            olHtml.Subject = "Reading";
            olHtml.HTMLBody = "<p><a href=\"https://example.org/a\">A</a></p>";
            olHtml.BodyFormat = OL.OlBodyFormat.olFormatHTML;
            OL.MailItem olPlain = (OL.MailItem)olInbox.Folders.Add("News").Items.Add(OL.OlItemType.olMailItem);
            olPlain.Body = "see https://example.net/b today";

            using ManualResetEventSlim done = new ManualResetEventSlim(false);
            // The folder is given as a "\\store\folder" path. The callback only sets the event
            // that the next line waits on.
            ITracker<ImportExtractResult> tracker = AsyncExchangeShared.StartImportExtract(new[] { "\\\\" + strStore + "\\Inbox" }, null, ImportSource.Outlook, t => done.Set());
            // Ten seconds are allowed for the job; a timeout fails here before the result is read.
            Assert.True(done.Wait(10000));
            Assert.True(tracker.IsSucessful());

            // The URLs are sorted because only the set is checked, not the order. The News
            // subfolder's link is included.
            Assert.Equal(new[] { "https://example.net/b", "https://example.org/a" }, tracker.Result.Links.Select(l => l.PageURL).OrderBy(u => u));
        }
    }
}

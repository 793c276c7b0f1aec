/*
 * The Outlook COM wrapper is tested: it finds folders by path, lists mails and subfolders, and
 * turns a folder picked by the user into a path that it accepts again. Each test adds a store with
 * a unique name, so its folders and items are not shared.
 */
using System;
using System.Linq;
using WelmeLio.Windows.COMWrapper.Outlook;
using Xunit;
using OL = Microsoft.Office.Interop.Outlook;

namespace Linker.Tests.Windows
{
    public class OutlookWrapperTests
    {
        [Fact]
        public void FindsFolderByPathAndEnumeratesMailAndSubFolders()
        {
            // Fill the stand-in Outlook: a store of its own, so other tests see nothing of it.
            string strStore = "Store " + Guid.NewGuid().ToString("N");
            OL.MAPIFolder olStore = new OL.ApplicationClass().GetNamespace("MAPI").Folders.Add(strStore);
            OL.MAPIFolder olInbox = olStore.Folders.Add("Inbox");
            olInbox.Folders.Add("News");
            OL.MailItem olHtml = (OL.MailItem)olInbox.Items.Add(OL.OlItemType.olMailItem);
            olHtml.Subject = "Links";
            olHtml.HTMLBody = "<a href=\"https://example.org/\">x</a>";
            olHtml.BodyFormat = OL.OlBodyFormat.olFormatHTML;
            olInbox.Items.Add(OL.OlItemType.olContactItem);
            OL.MailItem olPlain = (OL.MailItem)olInbox.Items.Add(OL.OlItemType.olMailItem);
            olPlain.Body = "see https://example.net/";

            using (Application application = Instance.Create())
            using (NameSpace nameSpace = application.GetNamespace("MAPI"))
            {
                // A path that does not exist gives null rather than an exception.
                Assert.Null(application.FolderFromPath("\\\\" + strStore + "\\Missing"));

                // "inbox" finds the folder created as "Inbox", so the path lookup ignores case.
                MAPIFolder folder = application.FolderFromPath("\\\\" + strStore + "\\inbox");
                Assert.Equal("Inbox", folder.Name);

                // The contact item is skipped, so only the two mails come back, in the order they
                // were added.
                MailItem[] mails = folder.IterateMailItems().ToArray();
                Assert.Equal(2, mails.Length);
                Assert.Equal(OlBodyFormat.olFormatHTML, mails[0].BodyFormat);
                Assert.Equal("<a href=\"https://example.org/\">x</a>", mails[0].HTMLBody);
                // The plain mail never had BodyFormat set but reports the plain format.
                Assert.Equal(OlBodyFormat.olFormatPlain, mails[1].BodyFormat);
                Assert.Equal("see https://example.net/", mails[1].Body);

                // Only direct subfolders are listed, which here is just News.
                Assert.Equal(new[] { "News" }, folder.IterateSubFolders().Select(f => f.Name));
            }
        }

        [Fact]
        public void PickedFolderGivesItsPathWhichIsThenValid()
        {
            // The import's "browse" step: the picker's folder comes back as a path the wrapper finds.
            string strStore = "Store " + Guid.NewGuid().ToString("N");
            OL.MAPIFolder olStore = new OL.ApplicationClass().GetNamespace("MAPI").Folders.Add(strStore);
            // PickedFolder is static and shared, so the finally block clears it for the other
            // tests.
            OL.ApplicationClass.PickedFolder = olStore.Folders.Add("Inbox").Folders.Add("News");
            try
            {
                Assert.True(Instance.IsAvailable());
                using (Application application = Instance.Create())
                {
                    string strPath = application.SelectFolder();
                    // The picked folder comes back as "\\store\Inbox\News", in the same form
                    // FolderFromPath takes.
                    Assert.Equal("\\\\" + strStore + "\\Inbox\\News", strPath);
                    Assert.True(application.FolderIsValidPath(strPath));
                    // A path with one more segment that does not exist is rejected.
                    Assert.False(application.FolderIsValidPath(strPath + "\\Missing"));
                }
            }
            finally
            {
                OL.ApplicationClass.PickedFolder = null;
            }
        }
    }
}

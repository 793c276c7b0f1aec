/*
 * Follows an auto-file rule set through its whole life on a document. It is created as Default in
 * the document's store, edited with undo on, saved both in the document and as a file in a
 * temporary folder, and loaded back from each store. It is then executed on the document's two
 * links. The rules match on URL or title and move, tag or delete links, and the final checks read
 * folders and tags from storage to see each rule's effect on the link it matched.
 */
using System.IO;
using System.Linq;
using Linker.Engine.Actions.Update.Automated;
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.Document;
using Linker.Engine.Helper;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using Linker.Tests.Engine.Document;
using WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model;
using Xunit;

namespace Linker.Tests.Engine.AutoFile
{
    [Collection("Engine")]
    public class AutoFileJobTests
    {
        [Fact]
        public void RuleSet_EditedWithUndo_SavedInBothStores_ReloadedAndAppliedToTheLinks()
        {
            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            DocumentJobTests.AddLink(document, "http://news.example.com/today", "Today");
            DocumentJobTests.AddLink(document, "http://example.com/other", "Other");

            // as the rule-set editor: the document's "Default" set, undo on
            AutoFileStoreStorage storeDocument = new AutoFileStoreStorage(document.LinkerStorage);
            // Adding the name gives the entry whose ID both the load and the save use.
            AutoFilerEntry entry = storeDocument.AddAutoFilerName("Default");
            AutoFiler autoFiler = storeDocument.LoadAutoFiler(entry.ID);
            // Undo is turned on before the edits, so the list change and the property sets below
            // can be undone.
            autoFiler.UndoEnabled = true;

            Rule_LinkMove rule = new Rule_LinkMove();
            rule.LinkMatch.ValueCompare = "news.";
            // Adding the rule and each setting made after it are undo steps. Undoing them all
            // leaves the list empty, and redoing them all brings back this same rule object.
            autoFiler.Rules.Add(rule);
            rule.LinkMatch.AppliesTo = LinkElement.URL;
            rule.LinkMatch.ValueComparison = ElementComparision.Contain;
            rule.FoldersFile.Add("News/Daily");
            rule.Operation = FolderOperation.MoveTo;
            // Edits made after loading leave the filer marked as changed until it is saved.
            Assert.True(autoFiler.HasChanged());

            // One undo reverts only the last step, the operation, which goes back to CopyTo.
            autoFiler.UndoBroker.UndoStack.Undo();
            Assert.Equal(FolderOperation.CopyTo, rule.Operation);
            autoFiler.UndoBroker.UndoStack.Redo();
            Assert.Equal(FolderOperation.MoveTo, rule.Operation);
            while (autoFiler.UndoBroker.UndoStack.CanUndo())
                autoFiler.UndoBroker.UndoStack.Undo();
            Assert.Empty(autoFiler.Rules);
            while (autoFiler.UndoBroker.UndoStack.CanRedo())
                autoFiler.UndoBroker.UndoStack.Redo();
            // Assert.Same shows that redo puts back the very rule object, not a copy.
            Assert.Same(rule, Assert.Single(autoFiler.Rules));

            // a tag rule on the title (its tag exists: a new one takes a WPF colour) and a delete rule
            document.LinkerStorage.TagStorage.AddItem(Tag.Create("Hot", 1));
            Rule_LinkTag ruleTag = new Rule_LinkTag();
            ruleTag.LinkMatch.AppliesTo = LinkElement.Title;
            // With MatchWildCard, 'tod*' must match the title 'Today', so the match ignores letter
            // case.
            ruleTag.LinkMatch.ValueCompare = "tod*";
            ruleTag.LinkMatch.ValueComparison = ElementComparision.MatchWildCard;
            ruleTag.TagsFile.Add("Hot");
            Rule_LinkDelete ruleDelete = new Rule_LinkDelete();
            ruleDelete.LinkMatch.AppliesTo = LinkElement.URL;
            // EndWith '/other' matches only the second link's URL.
            ruleDelete.LinkMatch.ValueCompare = "/other";
            ruleDelete.LinkMatch.ValueComparison = ElementComparision.EndWith;
            autoFiler.Rules.Add(ruleTag);
            autoFiler.Rules.Add(ruleDelete);

            // saved in the document and as a shared file, then loaded back from each
            storeDocument.SaveAutoFiler(entry.ID, autoFiler);
            Assert.False(autoFiler.HasChanged());
            string strShared = Directory.CreateTempSubdirectory("autofile-").FullName;
            AutoFileStoreFileSystem storeFiles = new AutoFileStoreFileSystem(strShared);
            AutoFilerEntry entryFile = storeFiles.AddAutoFilerName("Shared rules");
            // The same in-memory filer is saved a second time, under the file store's own entry.
            storeFiles.SaveAutoFiler(entryFile.ID, autoFiler);
            Assert.Equal("Shared rules", Assert.Single(storeFiles.FetchAutoFilerEntrys()).Name);
            // Both loads must give the rules back in their saved order, with the move rule's
            // settings intact.
            foreach (AutoFiler loaded in new[] { storeDocument.LoadAutoFiler(entry.ID), storeFiles.LoadAutoFiler(entryFile.ID) })
            {
                Assert.Equal(new[] { typeof(Rule_LinkMove), typeof(Rule_LinkTag), typeof(Rule_LinkDelete) }, loaded.Rules.Select(o => o.GetType()));
                Rule_LinkMove ruleBack = (Rule_LinkMove)loaded.Rules[0];
                Assert.Equal(("news.", LinkElement.URL, ElementComparision.Contain, FolderOperation.MoveTo),
                    (ruleBack.LinkMatch.ValueCompare, ruleBack.LinkMatch.AppliesTo, ruleBack.LinkMatch.ValueComparison, ruleBack.Operation));
                Assert.Equal(new[] { "News/Daily" }, ruleBack.FoldersFile.ToArray());
            }
            // Removes the file-store entry once both loads are checked.
            storeFiles.RemoveAutoFilerEntry(entryFile.ID);

            // applied to every link of the document
            FilerExecutor executor = AutoFilerHelper.CreateAutoFilerExecutor(document, strShared);
            AutoFileLinksResult result = EngineZone.Run<AutoFileLinksResult>(done => document.AsyncUpdate.StartAutoFileLinks(executor, null, true, done));

            // LinkUrls holds two entries, one for each link of the document.
            Assert.Equal(2, result.LinkUrls.Length);
            ContextLocation location = new ContextLocation(document.LinkerStorage);
            // The move rule created News/Daily, which did not exist before.
            Folder daily = location.GetFolder("News/Daily", false);
            Assert.NotNull(daily);
            LinkEdit today = document.OpenLinkStorage().OpenLink("http://news.example.com/today");
            // Moved, not copied: the 'today' link is in News/Daily only.
            Assert.Equal(new[] { daily.ID }, document.LinkerStorage.LinkFolderStorage.FetchFolderIDs(today.Page.ID).ToArray());
            Assert.Equal(new[] { "Hot" }, document.LinkerStorage.LinkTagStorage.FetchTags(today.Page.ID).Select(o => o.Name));
            // The delete rule leaves the other link with no folder.
            Assert.Empty(document.LinkerStorage.LinkFolderStorage.FetchFolderIDs(document.OpenLinkStorage().OpenLink("http://example.com/other").Page.ID));
        }
    }
}

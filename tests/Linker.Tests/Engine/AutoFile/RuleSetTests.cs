/*
 * Checks an auto-file rule set on its own, with no document. One fact saves it to a temporary
 * folder through the file-system store, lists it and loads it back. The other fact edits it with
 * undo on and steps through the undo stack, including a batch and a move of a rule. Once
 * UndoEnabled is set, changes to filer.Rules and to rule properties become undo steps.
 */
using System.IO;
using System.Linq;
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFile.Rules;
using WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model;
using Xunit;

namespace Linker.Tests.Engine.AutoFile
{
    public class RuleSetTests
    {
        [Fact]
        public void SharedRuleSet_SavedListedAndLoaded_KeepsItsRules()
        {
            string strRoot = Directory.CreateTempSubdirectory("linker-autofile-").FullName;
            Directory.CreateDirectory(Path.Combine(strRoot, "sub"));
            // An empty .autofile file in a subfolder; the single entry listed below shows that it
            // is not picked up.
            File.WriteAllText(Path.Combine(strRoot, "sub", "nested.autofile"), string.Empty);
            AutoFileStoreFileSystem store = new AutoFileStoreFileSystem(strRoot);

            AutoFiler filer = new AutoFiler();
            Rule_LinkTag ruleTag = new Rule_LinkTag { Name = "tag news" };
            ruleTag.TagsFile.Add("news");
            ruleTag.LinkMatch.ValueCompare = "*news*";
            filer.Rules.Add(ruleTag);
            filer.Rules.Add(new Rule_LinkDelete { Name = "drop", Enabled = false });
            // The name carries a colon and a question mark, and the listed entry reads 'News
            // daily', so those characters are dropped from the stored name.
            store.SaveAutoFiler(store.AddAutoFilerName("News: daily?").ID, filer);

            var entry = Assert.Single(store.FetchAutoFilerEntrys());
            Assert.Equal("News daily", entry.Name);
            AutoFiler loaded = store.LoadAutoFiler(entry.ID);

            Rule_LinkTag loadedTag = Assert.IsType<Rule_LinkTag>(loaded.Rules[0]);
            Assert.Equal("news", Assert.Single(loadedTag.TagsFile));
            Assert.Equal("*news*", loadedTag.LinkMatch.ValueCompare);
            // Enabled false survives the round trip.
            Assert.False(Assert.IsType<Rule_LinkDelete>(loaded.Rules[1]).Enabled);
            // A freshly loaded filer reports no changes.
            Assert.False(loaded.HasChanged());
        }

        [Fact]
        public void RuleEdits_AreUndoneAndRedone_BatchesAsOneStep()
        {
            AutoFiler filer = new AutoFiler { UndoEnabled = true };
            Rule_LinkTag rule = new Rule_LinkTag { Name = "first" };
            filer.Rules.Add(rule);
            rule.Name = "renamed";
            // Everything between EnterUndoBatch and ExitUndoBatch becomes one undo step, so the
            // two rules added here go away together.
            filer.EnterUndoBatch();
            filer.Rules.Add(new Rule_LinkDelete());
            filer.Rules.Add(new Rule_LinkDelete());
            filer.ExitUndoBatch();

            // Trace: the first undo removes the batch, leaving one rule; the second brings back
            // the name 'first'; the third removes the added rule.
            filer.UndoBroker.UndoStack.Undo();
            Assert.Single(filer.Rules);
            filer.UndoBroker.UndoStack.Undo();
            Assert.Equal("first", rule.Name);
            filer.UndoBroker.UndoStack.Undo();
            Assert.Empty(filer.Rules);
            // Back at the start of the edits, the filer reports no change.
            Assert.False(filer.HasChanged());

            // Two redos put back the add and the rename, while the batch stays undone.
            filer.UndoBroker.UndoStack.Redo();
            filer.UndoBroker.UndoStack.Redo();
            Assert.Equal("renamed", filer.Rules.Single().Name);
            Assert.True(filer.HasChanged());

            // a move up, as the rule set editor makes it, is undone, redone and undone again
            Rule_LinkDelete second = new Rule_LinkDelete();
            filer.Rules.Add(second);
            // MoveItem(1, -1) shifts the rule at index 1 up one place, to index 0.
            filer.Rules.MoveItem(1, -1);
            filer.UndoBroker.UndoStack.Undo();
            Assert.Same(second, filer.Rules[1]);
            filer.UndoBroker.UndoStack.Redo();
            Assert.Same(second, filer.Rules[0]);
            filer.UndoBroker.UndoStack.Undo();
            Assert.Same(second, filer.Rules[1]);
        }
    }
}

/*
 * Tests when SyncableIndexedNotify reports changes and how it counts them. It also checks that
 * SyncableSorted keeps items ordered by its comparer and refuses duplicates, and that TreeRoot
 * paths reuse nodes whatever separator is used.
 */
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.TreeNamed;
using Xunit;

namespace Linker.Tests.Core
{
    public class CollectionTests
    {
        private class Recorded : SyncableIndexedNotify<string>
        {
            public readonly List<string> Events = new List<string>();

            protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
            {
                // Reads the item and Count at the moment the hook runs: after an add the item is
                // present and counted, and before a removal it is still there.
                Events.Add(changeAction + ":" + this[intIndex] + ":" + Count);
                base.OnCollectionChanged(changeAction, intIndex);
            }

            protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
            {
                Events.Add(changeAction + ":" + intIndex + ">" + intOtherIndex + ":" + this[intOtherIndex]);
                base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
            }

            public int Reset() => ChangeCountReset();
        }

        [Fact]
        public void AddsAreReportedAfterAndRemovalsBeforeTheChange()
        {
            Recorded list = new Recorded();
            list.Add("a");
            list.Insert(0, "b");
            list.MoveItem(0, 1);
            list.RemoveAt(0);

            // Trace: Add a gives a:1. Insert b at 0 gives [b, a] and b:2. Moving index 0 to 1
            // gives [a, b], so b is at 1. RemoveAt 0 still sees a with a count of 2.
            Assert.Equal(new[] { "Add:a:1", "Add:b:2", "MoveTo:0>1:b", "Remove:a:2" }, list.Events);
            Assert.Equal(new[] { "b" }, list);
            // Four changes were counted; reading the count resets it to zero.
            Assert.Equal(4, list.Reset());
            Assert.Equal(0, list.Reset());
        }

        [Fact]
        public void SortedListKeepsOrderAndRefusesDuplicates()
        {
            SyncableSorted<string> sorted = new SyncableSorted<string>(System.StringComparer.Ordinal);
            Assert.True(sorted.Add("b"));
            Assert.True(sorted.Add("a"));
            Assert.False(sorted.Add("b"));
            Assert.Equal(new[] { "a", "b" }, sorted);
            Assert.Equal(1, sorted.IndexOf("b"));
            // Ordinal comparison is case-sensitive, so B is not found.
            Assert.Equal(-1, sorted.IndexOf("B"));
        }

        [Fact]
        public void TreePathsShareNodesWhateverTheSeparator()
        {
            TreeRoot<string> root = new TreeRoot<string>("Home");
            TreeLeaf<string> leaf = root.EnsurePath("News/Tech");
            leaf.Children.Add("http://a").Item = "A";

            // Backslashes and leading or trailing separators lead to the same leaf node.
            Assert.Same(leaf, root.EnsurePath("\\News\\Tech\\"));
            Assert.Same(root, root.EnsurePath(""));
            Assert.Equal("News", root.Children.Single().Name);
            // Adding an existing key returns the node already there, keeping its item and leaving
            // the count at one.
            Assert.True(leaf.Children.Add("http://a").HasItem);
            Assert.Equal(1, leaf.Children.Count);
        }
    }
}

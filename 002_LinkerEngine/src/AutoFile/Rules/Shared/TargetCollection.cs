using System;
using System.Diagnostics.CodeAnalysis;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;

namespace Linker.Engine.AutoFile.Rules.Shared
{
    /// <summary>
    /// Sorted list of target folder or tag names owned by a rule; changes are reported to the rule
    /// root.
    /// </summary>
    public class TargetCollection : SyncableSorted<String>, IItemContainer
    {
        private readonly IRuleElement _ruleRoot;

        /// <summary>
        /// Ordinal comparison makes ordering and duplicate checks case sensitive.
        /// </summary>
        internal TargetCollection(IRuleElement rsOwner) : base(StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        internal TargetCollection(IRuleElement rsOwner, TargetCollection collectionCopy) : base(collectionCopy, StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        IRuleElement IRuleElement.Parent => _ruleRoot;

        int IItemContainer.Count => Count;

        object IItemContainer.this[int index] => this[index];

        int IItemContainer.IndexOf(object ruleElement)
        {
            if (ruleElement is string strFile)
                return IndexOf(strFile);
            return -1;
        }

        /// <summary>
        /// Insert ignores the index and adds in sort order, so undo restores content but not
        /// necessarily position.
        /// </summary>
        void IItemContainer.Insert(int index, object ruleElement)
        {
            if (ruleElement is string strFiles)
                Add(strFiles);
        }

        void IItemContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// Empty because sorting fixes positions, so a move request does nothing.
        /// </summary>
        void IItemContainer.MoveItem(int index, int offset)
        {
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Add:
                    break;
                case CollectionChangeAction.Remove:
                    break;
                case CollectionChangeAction.Update:
                    break;
                case CollectionChangeAction.Move:
                    break;
            }
            // The root is null when the owning rule is detached, and then nothing is reported.
            _ruleRoot.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }

        [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
        internal int ResetChanges()
        {
            return ChangeCountReset();
        }
    }
}

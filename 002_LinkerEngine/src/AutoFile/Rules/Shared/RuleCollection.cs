/*
 * Ordered, indexed list of rules under a rule root that keeps each rule's owner in step with its
 * membership and reports changes to the root. An added rule gets this collection as its owner and
 * a removed one gets null, and Rule_Base.SetOwner passes that on to the rule's link match.
 * Single-index and two-index changes both reach the root's OnContainerChange before the base class
 * handles them. Through IItemContainer, the undo actions can insert, remove and move rules by
 * index.
 */
using System.Diagnostics.CodeAnalysis;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;

namespace Linker.Engine.AutoFile.Rules.Shared
{
    public class RuleCollection : SyncableIndexedNotify<Rule_Base>, IItemContainer
    {
        private readonly IRuleRoot _ruleRoot;

        internal RuleCollection(IRuleRoot rsOwner)
        {
            _ruleRoot = rsOwner;
        }


        IRuleElement IRuleElement.Parent => _ruleRoot;

        int IItemContainer.Count => Count;

        object IItemContainer.this[int index] => this[index];


        int IItemContainer.IndexOf(object ruleElement)
        {
            // Objects that are not rules give -1 here, and Insert below ignores them.
            if (ruleElement is Rule_Base rule)
                return IndexOf(rule);
            return -1;
        }

        void IItemContainer.Insert(int index, object ruleElement)
        {
            if (ruleElement is Rule_Base rule)
                Insert(index, rule);
        }

        void IItemContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IItemContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Add:
                    this[intIndex].SetOwner(this);
                    break;
                case CollectionChangeAction.Remove:
                    // This reads this[intIndex], so the removed rule must still be at that index
                    // when the notification fires.
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Update:
                    break;
            }
            _ruleRoot.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            _ruleRoot.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Local")]
        internal int ResetChanges()
        {
            return ChangeCountReset();
        }
    }
}

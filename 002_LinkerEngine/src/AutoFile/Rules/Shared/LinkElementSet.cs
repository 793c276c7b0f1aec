/*
 * Set of strings, ordered and compared with the ordinal comparer, that belongs to a rule element.
 * It exposes itself through IItemContainer, so generic container code such as the undo actions can
 * read, insert and remove its entries. Each change is first reported to the root element reached
 * from the owner and then passed to the base class's own change handling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;

namespace Linker.Engine.AutoFile.Rules.Shared
{
    public class LinkElementSet : SyncableSorted<String>, IItemContainer
    {
        private readonly IRuleElement _ruleRoot;

        internal LinkElementSet(IRuleElement rsOwner) : base(StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        internal LinkElementSet(IRuleElement rsOwner, TargetCollection collectionCopy) : base(collectionCopy, StringComparer.Ordinal)
        {
            _ruleRoot = rsOwner;
        }

        IRuleElement IRuleElement.Parent => _ruleRoot;

        int IItemContainer.Count => Count;

        object IItemContainer.this[int index] => this[index];

        int IItemContainer.IndexOf(object ruleElement)
        {
            // Elements that are not strings give -1.
            if (ruleElement is string strFile)
                return IndexOf(strFile);
            return -1;
        }

        void IItemContainer.Insert(int index, object ruleElement)
        {
            // The index is ignored: the string goes through Add, so its position comes from the
            // set's ordering, and elements that are not strings are dropped silently.
            if (ruleElement is string strFiles)
                Add(strFiles);
        }

        void IItemContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        /// <summary>
        /// The body is empty, so a move request leaves the set unchanged.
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
            // If GetRootElement yields null, the root hears nothing, but the base handling still
            // runs.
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

/*
 * Undo entry for an item added to a container at a known index: Undo takes the item out and keeps
 * it, and Redo puts it back at the same index. A null stored element means the item is in the
 * container, which stops either call from acting twice in a row.
 */
using System;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace Linker.Engine.AutoFile.Rules.UndoAction
{
    public class UndoContainerAdd : IActionUndo
    {
        private readonly IItemContainer _ruleContainer;
        private readonly int _intIndex;
        private Object _ruleElement;

        public UndoContainerAdd(IItemContainer ruleContainer, int intIndex)
        {
            _ruleContainer = ruleContainer;
            _intIndex = intIndex;
            _ruleElement = null;
        }

        public IItemContainer Container => _ruleContainer;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ConvertToAutoProperty")]
        public int Index => _intIndex;

        public Object RuleElement => _ruleElement;

        public void Undo()
        {
            if(_ruleElement != null) 
                return;
            // Read before RemoveAt so that the element is kept for Redo.
            _ruleElement = _ruleContainer[_intIndex];
            _ruleContainer.RemoveAt(_intIndex);
        }

        public void Redo()
        {
            if(_ruleElement != null) 
                _ruleContainer.Insert(_intIndex, _ruleElement);
            _ruleElement = null;
        }
    }
}

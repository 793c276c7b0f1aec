/*
 * Undo entry for removing a container item. The constructor captures the element still at the
 * index, so the entry must be built before the removal happens. Undo reinserts the element, and
 * Redo captures and removes it again.
 */
using System;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace Linker.Engine.AutoFile.Rules.UndoAction
{
    public class UndoContainerRemove : IActionUndo
    {
        private readonly IItemContainer _ruleContainer;
        private readonly int _intIndex;
        private Object _ruleElement;

        public UndoContainerRemove(IItemContainer ruleContainer, int intIndex)
        {
            _ruleContainer = ruleContainer;
            _intIndex = intIndex;
            _ruleElement = _ruleContainer[_intIndex];
        }

        public int Index => _intIndex;

        public Object RuleElement => _ruleElement;

        public void Undo()
        {
            // Null means the element is back in the container, so a second Undo does nothing.
            if(_ruleElement == null) 
                return;
            _ruleContainer.Insert(_intIndex, _ruleElement);
            _ruleElement = null;
        }

        public void Redo()
        {
            if (_ruleElement != null) 
                return;
            _ruleElement = _ruleContainer[_intIndex];
            _ruleContainer.RemoveAt(_intIndex);
        }
    }
}

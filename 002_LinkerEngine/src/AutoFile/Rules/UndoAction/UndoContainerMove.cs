/*
 * Undo entry for moving an item inside a container, stored as a start index and an offset. Undo
 * and Redo perform the same step: each moves the item by the stored offset and then reverses the
 * stored direction.
 */
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace Linker.Engine.AutoFile.Rules.UndoAction
{
    public class UndoContainerMove : IActionUndo
    {
        private readonly IItemContainer _ruleContainer;
        private int _intIndexFrom;
        private int _intOffset;

        public UndoContainerMove(IItemContainer vwTarget, int intIndexFrom, int intIndexTo)
        {
            _ruleContainer = vwTarget;
            _intIndexFrom = intIndexFrom;
            _intOffset = intIndexTo - intIndexFrom;
        }

        public void Undo()
        {
            var intFromStore = _intIndexFrom;
            _ruleContainer.MoveItem(_intIndexFrom, _intOffset);
            // Example: a move from 2 to 5 stores 2 and +3. A call moves the item from 2 to 5 and
            // then stores 5 and -3, so the next call brings it back to 2.
            _intIndexFrom = intFromStore + _intOffset;
            _intOffset = intFromStore - _intIndexFrom;
        }

        public void Redo()
        {
            var intFromStore = _intIndexFrom;
            _ruleContainer.MoveItem(_intIndexFrom, _intOffset);
            _intIndexFrom = intFromStore + _intOffset;
            _intOffset = intFromStore - _intIndexFrom;
        }
    }
}

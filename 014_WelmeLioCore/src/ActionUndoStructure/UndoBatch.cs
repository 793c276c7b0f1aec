using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>
    /// Several changes recorded as one: undone last first, redone in recorded order.
    /// </summary>
    public class UndoBatch : IActionContainer, IActionUndo
    {
        private readonly List<IActionUndo> _lstActions = new List<IActionUndo>();

        /// <summary>
        /// Changes in the batch.
        /// </summary>
        public int Count
        {
            get { return _lstActions.Count; }
        }

        /// <summary>
        /// Adds a change to the batch.
        /// </summary>
        public void Push(IActionUndo actionUndo)
        {
            _lstActions.Add(actionUndo);
        }

        /// <summary>
        /// Takes the changes back, last first.
        /// </summary>
        public void Undo()
        {
            for (int intIndex = _lstActions.Count - 1; intIndex >= 0; intIndex--)
                _lstActions[intIndex].Undo();
        }

        /// <summary>
        /// Makes the changes again in recorded order.
        /// </summary>
        public void Redo()
        {
            foreach (IActionUndo actionUndo in _lstActions)
                actionUndo.Redo();
        }
    }
}

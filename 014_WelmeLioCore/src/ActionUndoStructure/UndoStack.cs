using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>
    /// The recorded changes in order, with a position between the undone and the done ones and
    /// a storage marker at the position last saved.
    /// </summary>
    public class UndoStack : IActionContainer
    {
        #region Fields
        private readonly ActionUndoBroker _actionUndoBroker;
        private readonly List<IActionUndo> _lstActions = new List<IActionUndo>();
        private int _intPosition;
        private int _intStorageMarker;
        #endregion

        internal UndoStack(ActionUndoBroker actionUndoBroker)
        {
            _actionUndoBroker = actionUndoBroker;
        }

        #region Properties
        /// <summary>
        /// The action last done (the one Undo replays next), or null when none is done.
        /// </summary>
        public IActionUndo Marker
        {
            get { return _intPosition > 0 ? _lstActions[_intPosition - 1] : null; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Records a change; changes undone before it can no longer be redone. When the saved
        /// position was among them, no position is saved any more.
        /// </summary>
        public void Push(IActionUndo actionUndo)
        {
            if (_intPosition < _lstActions.Count)
            {
                _lstActions.RemoveRange(_intPosition, _lstActions.Count - _intPosition);
                if (_intStorageMarker > _intPosition)
                    _intStorageMarker = -1;
            }
            _lstActions.Add(actionUndo);
            _intPosition = _lstActions.Count;
        }

        /// <summary>
        /// True when there is a change to undo.
        /// </summary>
        public bool CanUndo()
        {
            return _intPosition > 0;
        }

        /// <summary>
        /// True when there is an undone change to redo.
        /// </summary>
        public bool CanRedo()
        {
            return _intPosition < _lstActions.Count;
        }

        /// <summary>
        /// Takes back the last change, with the broker's UndoRedo set while it runs.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo())
                return;
            _intPosition--;
            _Replay(_lstActions[_intPosition], true);
        }

        /// <summary>
        /// Makes the last undone change again, with the broker's UndoRedo set while it runs.
        /// </summary>
        public void Redo()
        {
            if (!CanRedo())
                return;
            _Replay(_lstActions[_intPosition], false);
            _intPosition++;
        }

        /// <summary>
        /// Marks the current position as the saved one.
        /// </summary>
        public void SetStorageMarker()
        {
            _intStorageMarker = _intPosition;
        }

        /// <summary>
        /// True when the position is the saved one, i.e. nothing changed since the save.
        /// </summary>
        public bool AtStorageMarker()
        {
            return _intStorageMarker == _intPosition;
        }
        #endregion

        private void _Replay(IActionUndo actionUndo, bool bUndo)
        {
            bool bOuter = _actionUndoBroker.UndoRedo;
            _actionUndoBroker.UndoRedo = true;
            try
            {
                if (bUndo)
                    actionUndo.Undo();
                else
                    actionUndo.Redo();
            }
            finally
            {
                _actionUndoBroker.UndoRedo = bOuter;
            }
        }
    }
}

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>
    /// Owns the undo stack of one edited object and tells, through UndoRedo, whether a change
    /// being made comes from replaying the stack (and so must not be recorded again).
    /// </summary>
    public class ActionUndoBroker
    {
        private readonly UndoStack _undoStack;
        private bool _bUndoRedo;

        /// <summary>
        /// Creates a broker with an empty stack.
        /// </summary>
        public ActionUndoBroker()
        {
            _undoStack = new UndoStack(this);
        }

        /// <summary>
        /// The recorded changes.
        /// </summary>
        public UndoStack UndoStack
        {
            get { return _undoStack; }
        }

        /// <summary>
        /// True while the stack replays an undo or redo.
        /// </summary>
        public bool UndoRedo
        {
            get { return _bUndoRedo; }
            internal set { _bUndoRedo = value; }
        }
    }
}

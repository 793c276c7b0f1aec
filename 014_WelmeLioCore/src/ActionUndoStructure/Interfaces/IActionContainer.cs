namespace WelmeLio.Core.ActionUndoStructure.Interfaces
{
    /// <summary>
    /// Where changes are recorded: the undo stack itself or a batch collecting several.
    /// </summary>
    public interface IActionContainer
    {
        /// <summary>
        /// Records a change that has just been made.
        /// </summary>
        void Push(IActionUndo actionUndo);
    }
}

namespace WelmeLio.Core.ActionUndoStructure.Interfaces
{
    /// <summary>
    /// A recorded change that can be taken back and made again.
    /// </summary>
    public interface IActionUndo
    {
        /// <summary>
        /// Takes the change back.
        /// </summary>
        void Undo();

        /// <summary>
        /// Makes the change again after an Undo.
        /// </summary>
        void Redo();
    }
}

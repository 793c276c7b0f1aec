namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// The queue that hands a task to an executor; tasks cast it to the owner's own interface.
    /// </summary>
    public interface ITaskManager
    {
    }
}

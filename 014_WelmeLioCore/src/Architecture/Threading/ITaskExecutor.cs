namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// The executor thread a task runs on.
    /// </summary>
    public interface ITaskExecutor
    {
    }
}

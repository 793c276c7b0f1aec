/*
 * Result contract that carries a single message string.
 */
namespace Linker.Engine.Interfaces
{
	public interface IMessageResult
    {
		string Message { get; }
    }
}

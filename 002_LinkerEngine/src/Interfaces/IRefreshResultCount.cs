namespace Linker.Engine.Interfaces
{
	/// <summary>
	/// A result after which the document's links must be counted again (links were added or removed).
	/// </summary>
	public interface IRefreshResultCount
	{
	}
}

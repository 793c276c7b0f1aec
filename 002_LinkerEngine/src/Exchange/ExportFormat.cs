namespace Linker.Engine.Exchange
{
	/// <summary>
	/// Implicit values follow declaration order, so inserting a member shifts the later values.
	/// </summary>
	public enum ExportFormat
	{
		HTML,
		HTMLNetScape,
		XML,
		Linker,
		Content,
	}
}

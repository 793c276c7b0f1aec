/*
 * Export destinations: the clipboard or a file.
 */
namespace Linker.Engine.Exchange
{
	public enum ExportTarget
	{
		Clipboard,
		File,
	}
}

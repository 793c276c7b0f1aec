/*
 * Scopes an export can draw its links from, ranging from the whole document to a construct.
 */
namespace Linker.Engine.Exchange
{
	public enum ExportSource
    {
		Document,
		Selection,
		View,
		Folder,
		Tags,
		Construct,
	}
}

/*
 * Places links can be imported from, including files, directories and several browsers.
 */
namespace Linker.Engine.Exchange
{
	public enum ImportSource
	{
		Clipboard,
		WebPage,
		File,
		Directory,
		Outlook,
		Favorites,
		Firefox,
		Chrome,
		Brave,
		Edge,
	}
}

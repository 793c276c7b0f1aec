/*
 * Kinds of path an exchange can target, from a web page to an exchange file.
 */
namespace Linker.Engine.Exchange
{
    public enum PathType
	{
		Unknown,
		WEBPage,
		Directory,
		File,
		FileExchange
	}
}

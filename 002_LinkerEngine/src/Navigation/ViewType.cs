/*
 * Kinds of navigation view: folder, tags, open or construct, with Unknown as the default.
 */
namespace Linker.Engine.Navigation
{
	public enum ViewType
	{
		Unknown,
		Folder,
		Tags,
		Open,
		Construct
	}
}

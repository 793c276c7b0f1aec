/*
 * Folder actions a rule can take: move to, copy to, remove from, or remove all.
 */
namespace Linker.Engine.AutoFile.Rules.Constants
{
	public enum FolderOperation
	{
		MoveTo,
		CopyTo,
		RemoveFrom,
		RemoveAll
	}
}

/*
 * Tag actions for a rule: tag, tag and remove others, remove, or remove all.
 */
namespace Linker.Engine.AutoFile.Rules.Constants
{
	public enum TagOperation
	{
		Tag,
		TagRemoveOthers,
		Remove,
		RemoveAll
	}
}

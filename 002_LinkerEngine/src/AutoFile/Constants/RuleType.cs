/*
 * Lists the three kinds of auto-file rule: delete, move or tag a link.
 */
namespace Linker.Engine.AutoFile.Constants
{
	public enum RuleType
	{
		LinkDelete,
		LinkMove,
		LinkTag
	}
}

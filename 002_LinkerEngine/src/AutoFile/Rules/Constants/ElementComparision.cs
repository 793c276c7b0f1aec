/*
 * Text comparison modes a rule can use: equal, start, end, contain or wildcard match.
 */
namespace Linker.Engine.AutoFile.Rules.Constants
{
	public enum ElementComparision
	{
		Equal,
		StartWith,
		EndWith,
		Contain,
		MatchWildCard
	}
}

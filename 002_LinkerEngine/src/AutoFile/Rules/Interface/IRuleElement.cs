/*
 * Base rule element contract: every element reports its parent element.
 */
namespace Linker.Engine.AutoFile.Rules.Interface
{
	public interface IRuleElement
	{
		IRuleElement Parent { get; }
	}
}

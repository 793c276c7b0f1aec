/*
 * Indexed, ordered container of rule elements that is itself a rule element; items are typed as
 * object, so callers must cast them.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace Linker.Engine.AutoFile.Rules.Interface
{
	public interface IItemContainer : IRuleElement
	{
		int Count { get; }
		object this[int index] { get; }

		void RemoveAt(int index);
		void Insert(int index, object ruleElement);
		int IndexOf(object ruleElement);
		void MoveItem(int index, int offset);
	}
}

/*
 * Root of a rule tree, told of value changes with the property name and value, and of container
 * changes. The second container overload carries an extra index for changes that involve two
 * positions.
 */
using WelmeLio.Core.Collections.Events;

namespace Linker.Engine.AutoFile.Rules.Interface
{
	public interface IRuleRoot : IRuleElement
	{
		void OnValueChanging(IRuleElement sender, string propertyName, object value);
		void OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition);
		void OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex);
	}
}

/*
 * Property-change undo entry that stores, besides the base's target, property name and old value,
 * the rule element that GetElement resolves from the given element.
 */
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using WelmeLio.Core.ActionUndoStructure.UndoAction;

namespace Linker.Engine.AutoFile.Rules.UndoAction
{
    public class UndoElementProperty : UndoPropertySet
    {
        private readonly IRuleElement _ruleElement;

        public UndoElementProperty(IRuleElement ruleContainer, string propertyName, object oldValue) : base(ruleContainer, propertyName, oldValue)
        {
            _ruleElement = ruleContainer.GetElement();
        }

        public object RuleElement => _ruleElement;
    }
}

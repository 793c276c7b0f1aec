using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.AutoFile.Rules.UndoAction;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using System.Linq;

namespace Linker.Engine.AutoFile.Rules.Helper
{
    /// <summary>
    /// Extensions for performing actions on undoable actions
    /// </summary>
    public static class ActionUndoExtensions
    {
        /// <summary>
        /// From the undo action object get the linker rule element subject to the change
        /// </summary>
        /// <param name="undoAction">Action to get the element property from</param>
        /// <returns>Rule property element, {Null} if not a linker rule element action</returns>
        public static IRuleElement GetElement(this IActionUndo undoAction)
        {
            // A rule element changed
            if (undoAction is UndoElementProperty undoElementProperty)
            {
                // A target that is not an IRuleElement becomes null, and GetLastElement returns
                // null for it. The container check below then runs.
                IRuleElement ruleElement = (undoElementProperty.RuleElement as IRuleElement).GetLastElement();
                if (ruleElement != null) { return ruleElement; }
            }

            // An item was added, remove or cleared
            if (undoAction is UndoContainerAdd undoContainerAdd)
            {
                if (undoContainerAdd.Container is RuleCollection ruleCollection)
                {
                    // For a rule collection the subject is the item at the recorded index, not the
                    // collection itself.
                    return ruleCollection[undoContainerAdd.Index];
                }

                // Other containers report the rule element closest to the root above them.
                if (undoContainerAdd.Container.GetLastElement() is IRuleElement ruleElement)
                {
                    return ruleElement;
                }
            }
            return null;
        }
    }
}

using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.AutoFile.Rules.UndoAction;
using System.Linq;

namespace Linker.Engine.AutoFile.Rules.Helper
{
    /// <summary>
    /// Extender for performing general actions on rules
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// Get the container holding the element
        /// </summary>
        /// <param name="ruleElement">Element to get the container from</param>
        /// <returns>Container, {null} if not in a container</returns>
        public static IItemContainer GetContainer(this IRuleElement ruleElement)
        {
            return ruleElement?.Parent as IItemContainer;
        }

        /// <summary>
        /// Get the AutoFile rule element that is parent of the element 
        /// </summary>
        /// <param name="ruleElement">Element to search for a rule element</param>
        /// <returns>AutoFile rule element found, {null} if no element found</returns>
        public static IRuleElement GetElement(this IRuleElement ruleElement)
        {
            IRuleElement element = ruleElement;
            // The walk stops at the root, so the root is never returned. A detached chain ends at
            // null.
            while (element != null && !(element is IRuleRoot))
            {
                // The nearest match wins: the first rule element found walking upwards is
                // returned.
                if (element.IsRuleElement()) { return element; }
                element = element.Parent;
            }
            return null;
        }

        /// <summary>
        /// Get the lowest AutoFile rule element that is parent to the element 
        /// </summary>
        /// <param name="ruleElement">Element to search for a rule element</param>
        /// <returns>AutoFile rule element found, {null} if no element found</returns>
        public static IRuleElement GetLastElement(this IRuleElement ruleElement)
        {
            IRuleElement lowestRuleElement = null;
            IRuleElement element = ruleElement;
            while (element != null && !(element is IRuleRoot))
            {
                // Each match overwrites the last one, so the result is the match closest to the
                // root.
                if (element.IsRuleElement()) { lowestRuleElement = element; }
                element = element.Parent;
            }
            return lowestRuleElement;
        }

        /// <summary>
        /// Get the root element, the first element of an undo action
        /// </summary>
        /// <param name="ruleElement">Element to search for a rule element</param>
        /// <returns>AutoFile rule root element found, {null} if no element found</returns>
        public static IRuleRoot GetRootElement(this IRuleElement ruleElement)
        {
            IRuleElement element = ruleElement;
            while (element != null && !(element is IRuleRoot)) { element = element.Parent; }
            // Null when the chain ends without a root, as for an element that is not attached yet.
            return element as IRuleRoot;
        }

        /// <summary>
        /// Check if the given element is a non root rule element
        /// </summary>
        /// <param name="ruleElement">Element to check</param>
        /// <returns>True is element is rule element, {False} if not a rule element</returns>
        public static bool IsRuleElement(this IRuleElement ruleElement)
        {
            // Is a rule element if we have a parent that is a rule root element
            // Root can still be the last element being edited so the root shouldn't be included
            IItemContainer itemContainer = ruleElement?.Parent as IItemContainer;
            // For the chain item, container, root only the item passes. Anything nested below the
            // item fails, because its container's parent is not the root.
            return itemContainer != null && itemContainer.Parent is IRuleRoot;
        }
    }
}

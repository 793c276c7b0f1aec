using System;

namespace Linker.Engine.AutoFile.Events
{
    /// <summary>
    /// Event arguments to notify an item has been added to the rule set
    /// </summary>
    public class RuleChangeEventArgs
    {
        /// <summary>
        /// Change action enacted
        /// </summary>
        private readonly RuleChangeAction _changeAction;

        /// <summary>
        /// Container that triggered the change
        /// </summary>
        private readonly Rules.Interface.IItemContainer _ruleContainer;

        /// <summary>
        /// Rule that was added to the AutoFiler
        /// </summary>
        private readonly object _ruleRule;

        /// <summary>
        /// Initialise the event arguments
        /// </summary>
        /// <param name="changeAction">Action taken</param>
        /// <param name="ruleContainer">Container interface</param>
        /// <param name="ruleRule">Rule that was added to the AutoFiler</param>
        public RuleChangeEventArgs(RuleChangeAction changeAction, Rules.Interface.IItemContainer ruleContainer, object ruleRule)
        {
            this._changeAction = changeAction;
            this._ruleContainer = ruleContainer;
            // Item is typed as object so it can carry any kind of rule element. Handlers must cast
            // it.
            this._ruleRule = ruleRule;
        }

        /// <summary>
        /// Change action enacted
        /// </summary>
        public RuleChangeAction Action { get { return this._changeAction; } }

        /// <summary>
        /// Container that triggered the change
        /// </summary>
        public Rules.Interface.IItemContainer Container { get { return this._ruleContainer; } }

        /// <summary>
        /// Rule that was added to the AutoFiler
        /// </summary>
        public object Item { get { return this._ruleRule; } }
    }

    /// <summary>
    /// Event arguments for a rule has changed
    /// </summary>
    public class RuleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Index of rule in the rule set that is affected
        /// </summary>
        private int _intIndex = -1;

        /// <summary>
        /// Constructor for rule changed event
        /// </summary>
        internal RuleChangedEventArgs()
        {
        }

        /// <summary>
        /// Constructor for rule changed event
        /// </summary>
        /// <param name="intIndex">Index of rule in the rule set that is affected</param>
        internal RuleChangedEventArgs(int intIndex)
        {
            // The parameterless constructor leaves Index at -1, so -1 marks arguments that name no
            // rule.
            this._intIndex = intIndex;
        }

        /// <summary>
        /// Index of rule in the rule set that is affected
        /// </summary>
        public int Index { get { return this._intIndex; } }

        /// <summary>
        /// Set the state of the rule
        /// </summary>
        /// <param name="intIndex">Index of rule that is changing</param>
        internal void SetState(int intIndex)
        {
            // The index is overwritten on this instance, so every handler holding these arguments
            // sees the new value.
            this._intIndex = intIndex;
        }
    }

    /// <summary>
    /// Event fired off when an item in the rule set has changed
    /// </summary>
    public class RuleSetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Rule currently being referenced
        /// </summary>
        private readonly AutoFiler _ruleSet = null;

        /// <summary>
        /// Create an event to notify a change to property
        /// </summary>
        /// <param name="ruleSet">Rule that changed</param>
        internal RuleSetChangedEventArgs(AutoFiler ruleSet)
        {
            // The rule set is held by reference, so handlers see its state when they run, not a
            // snapshot from when the event was raised.
            this._ruleSet = ruleSet;
        }

        /// <summary>
        /// Get the rule which is relevant to the event change
        /// </summary>
        public AutoFiler Item { get { return this._ruleSet; } }
    }

    /// <summary>
    /// Handler signature for a change to a single rule.
    /// </summary>
    public delegate void RuleChangedEventHandler(object sender, RuleChangedEventArgs e);
}

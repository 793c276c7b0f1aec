using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.UndoAction;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Common;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Linker.Engine.AutoFile.Rules.Shared
{
    /// <summary>
    /// Base class for defining shared logic for matching link rules
    /// </summary>
    public class RuleShare_LinkMatch : NotificationObject, IRuleElement
    {
        #region Member Variables

        /// <summary>
        /// Parent containing the rule
        /// </summary>
        private Rule_Base _rcOwner = null;

        /// <summary>
        /// Connection states that are applicable for matches
        /// </summary>
        private List<OnlineState> _listStates = null;

        /// <summary>
        /// Invert the comparison match of the string
        /// </summary>
        private bool _bInvertComparison = false;

        /// <summary>
        /// Element that the comparison of the string applies to
        /// </summary>
        private LinkElement _elementAppliesTo = LinkElement.Content;

        /// <summary>
        /// Contents to match for the element
        /// </summary>
        private string _strValueCompare = string.Empty;

        /// <summary>
        /// Behaviour for comparison
        /// </summary>
        private ElementComparision _comparisonValue = ElementComparision.Contain;

        #endregion Member Variables

        #region Construction / Finalization

        /// <summary>
        /// Create rule
        /// </summary>
        internal RuleShare_LinkMatch()
        {

        }

        /// <summary>
        /// Create a copy of the rule
        /// </summary>
        /// <param name="tagSelectorCopy">Rule to copy from</param>
        protected RuleShare_LinkMatch(RuleShare_LinkMatch tagSelectorCopy)
        {
            // The state list is copied, so edits to the copy's list never reach the source. The
            // owner is not copied, so the new instance has no owner until SetOwner is called.
            this._listStates = tagSelectorCopy._listStates == null ? null : new List<OnlineState>(tagSelectorCopy._listStates);
            this._elementAppliesTo = tagSelectorCopy._elementAppliesTo;
            this._strValueCompare = tagSelectorCopy._strValueCompare;
            this._comparisonValue = tagSelectorCopy._comparisonValue;
            this._bInvertComparison = tagSelectorCopy._bInvertComparison;
        }
        #endregion Construction / Finalization

        #region Public Properties

        /// <summary>
        /// Connection states that are applicable for matches, {Null} for any match
        /// </summary>
        public List<OnlineState> StatesMatch
        {
            get { return this._listStates; }
            set
            {
                // Forcing to null if empty
                value = value?.Count == 0 ? null : value;
                // An empty list is stored as null, so null is the only "any state" value and the
                // getter never hands back an empty list.
                this.SetAndNotifyChanging(ref this._listStates, value, nameof(StatesMatch), this.NotifyChange);
            }
        }

        /// <summary>
        /// Element that the comparison of the string applies to
        /// </summary>
        public LinkElement AppliesTo
        {
            get { return this._elementAppliesTo; }
            set { this.SetAndNotifyChanging(ref this._elementAppliesTo, value, nameof(AppliesTo), this.NotifyChange); }
        }

        /// <summary>
        /// Contents to match for the element
        /// </summary>
        public string ValueCompare
        {
            get { return this._strValueCompare; }
            set
            {
                // Null is stored as empty, so ValueCompare never returns null.
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                this.SetAndNotifyChanging(ref this._strValueCompare, value, nameof(ValueCompare), this.NotifyChange);
            }
        }

        /// <summary>
        /// Behaviour of how to perform the comparison
        /// </summary>
        public ElementComparision ValueComparison
        {
            get { return this._comparisonValue; }
            set { this.SetAndNotifyChanging(ref this._comparisonValue, value, nameof(ValueComparison), this.NotifyChange); }
        }

        /// <summary>
        /// Invert the comparison match of the string
        /// </summary>
        public bool InvertComparison
        {
            get { return this._bInvertComparison; }
            set { this.SetAndNotifyChanging(ref this._bInvertComparison, value, nameof(InvertComparison), this.NotifyChange); }
        }

        //IRuleElement IRuleElement implementation, needed for XML serialisation
        [XmlIgnore]
        IRuleElement IRuleElement.Parent { get { return this._rcOwner; } }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Replicate the current instance
        /// </summary>
        /// <returns>Copy of the instance object</returns>
        protected internal RuleShare_LinkMatch Clone()
        {
            // The copy is always of this base type, whatever the runtime type of the instance, and
            // it starts without an owner.
            return new RuleShare_LinkMatch(this);
        }

        /// <summary>
        /// Attach and remove link to a rule owner
        /// </summary>
        /// <param name="rcOwner">Rule owner this rule is attached to</param>
        protected internal void SetOwner(Rule_Base rcOwner)
        {
            // object.Equals accepts null on either side, so passing null detaches the element from
            // its owner.
            if (!Equals(this._rcOwner, rcOwner))
            {
                this._rcOwner = rcOwner;
            }
        }

        /// <summary>
        /// Notify object that it has changed
        /// </summary>
        protected void NotifyChange(string propertyName, object oldValue)
        {
            // With no owner, or no root above the owner, GetRootElement yields null and no root is
            // told about the change.
            this._rcOwner.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        #endregion Public Methods
    }
}

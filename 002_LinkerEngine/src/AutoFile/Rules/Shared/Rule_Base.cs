/*
 * Common base of the rule steps. Each rule gets a process-wide numeric ID from a static counter,
 * plus a name, an enabled flag and its own link match settings. Subclasses supply the type name,
 * rule type, executability, processor and clone. A rule learns its container through SetOwner, and
 * property changes routed through NotifyChange reach the root element through that owner, so a
 * rule without an owner reports nothing.
 */
using System;
using System.Xml.Serialization;
using Linker.Engine.AutoFile.Constants;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.RuleProcessors;
using Linker.Engine.AutoFile.Rules.Interface;
// ReSharper disable SuspiciousTypeConversion.Global
// ReSharper disable UnusedMember.Global
// ReSharper disable VirtualMemberCallInConstructor

namespace Linker.Engine.AutoFile.Rules.Shared
{
    public abstract class Rule_Base : WelmeLio.Core.Common.NotificationObject, IRuleElement
    {
        /// <summary>
        /// Both constructors, the copy constructor included, take the current value and increment
        /// it, so a clone gets a different ID from its source; ID is not serialized.
        /// </summary>
        private static Int64 s_lngRuleID;

        private IItemContainer _rcOwner;
        private readonly Int64 _lnID;
        private String _strName;
        private readonly RuleShare_LinkMatch _tagSelector;
        private Boolean _bEnabled;

        [XmlIgnore] public abstract String TypeName { get; }
        [XmlIgnore] public abstract RuleType RuleType { get; }

        [XmlIgnore] public abstract Boolean CanExecute { get; }

        protected Rule_Base()
        {
            _lnID = s_lngRuleID;
            s_lngRuleID++;

            _strName = String.Empty;
            _tagSelector = new RuleShare_LinkMatch();
            _bEnabled = true;
        }

        protected Rule_Base(Rule_Base ruleCopy)
        {
            _lnID = s_lngRuleID;
            s_lngRuleID++;

            _strName = ruleCopy._strName;
            // The copy takes its own Clone of the link match instead of the source's reference.
            _tagSelector = ruleCopy._tagSelector.Clone();
            _bEnabled = ruleCopy._bEnabled;
        }

        [XmlIgnore]
        public IItemContainer Owner => _rcOwner;

        [XmlIgnore] public Int64 ID => _lnID;

        public String Name
        {
            get
            {
                // Fills an empty name lazily; for example, a Rule_LinkTag yields "New Tag link(s)
                // Step". This write bypasses SetAndNotifyChanging, so no change is reported.
                if (String.IsNullOrEmpty(_strName))
                    _strName = "New " + TypeName + " Step";
                return _strName;
            }
            set => SetAndNotifyChanging(ref _strName, value, nameof(Name), NotifyChange);
        }

        public Boolean Enabled
        {
            get => _bEnabled;
            set => SetAndNotifyChanging(ref _bEnabled, value, nameof(Enabled), NotifyChange);
        }

        public RuleShare_LinkMatch LinkMatch => _tagSelector;


        [XmlIgnore]
        IRuleElement IRuleElement.Parent => _rcOwner;

        public Processor_Base GetProcessor()
        {
            // Each call goes to CreateProcessor, and the shown subclasses build a new processor
            // every time.
            return CreateProcessor();
        }

        #region Virtuals

        protected internal abstract Processor_Base CreateProcessor();

        protected internal abstract Rule_Base Clone();

        protected internal virtual void SetOwner(IItemContainer rcOwner)
        {
            _rcOwner = rcOwner;
            // An attached rule gives the link match this rule as its owner, and detaching passes
            // null.
            _tagSelector.SetOwner(_rcOwner == null ? null : this);
        }

        protected void NotifyChange(string propertyName, object oldValue)
        {
            _rcOwner?.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        #endregion
    }
}

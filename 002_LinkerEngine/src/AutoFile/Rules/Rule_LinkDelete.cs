/*
 * Rule that deletes matching links. It needs no further settings, so CanExecute is always true,
 * and CreateProcessor hands the rule to a new Processor_LinkDelete. Clone goes through the private
 * copy constructor, which takes a fresh ID from the base and copies the name, the enabled flag and
 * the link match.
 */
using System;
using System.Xml.Serialization;
using Linker.Engine.AutoFile.Constants;
using Linker.Engine.AutoFile.Interfaces;
using Linker.Engine.AutoFile.RuleProcessors;
using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.Shared;

namespace Linker.Engine.AutoFile.Rules
{
    public class Rule_LinkDelete : Rule_Base
    {
        public Rule_LinkDelete()
        {
        }

        private Rule_LinkDelete(Rule_LinkDelete ruleCopy) : base(ruleCopy)
        {
        }

        [XmlIgnore] public override String TypeName => "Delete link(s)";
        [XmlIgnore] public override RuleType RuleType => RuleType.LinkDelete;

        [XmlIgnore] public override Boolean CanExecute => true;

        protected internal override Processor_Base CreateProcessor()
        {
            return new Processor_LinkDelete(this);
        }

        protected internal override Rule_Base Clone()
        {
            return new Rule_LinkDelete(this);
        }

        protected internal override void SetOwner(IItemContainer rcOwner)
        {
            // Setting the same owner again does nothing, so the base owner update runs only on a
            // real change.
            if (Equals(Owner, rcOwner))
                return;
            var ruleFrom = Owner;
            base.SetOwner(rcOwner);
            var ruleTo = Owner;
        }
    }
}

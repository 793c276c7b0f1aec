/*
 * Base for rule processors: the constructor copies the rule's ID and builds a link matcher from
 * the rule's LinkMatch settings, passing itself as the matcher's owner, while each subclass
 * supplies ApplyFilling to act on a location and a link.
 */
using System;
using Linker.Engine.AutoFile.RuleProcessors.Shared;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.Navigation;
using Linker.Engine.AutoFile.Interfaces;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Text.Extensions;

namespace Linker.Engine.AutoFile.RuleProcessors
{
    public abstract class Processor_Base : IRuleProcessor
    {
        private readonly Int64 _lnRuleID;
        /// <summary>
        /// Stays -1 until engine-internal code assigns a position through the internal setter.
        /// </summary>
        private int _intIndex = -1;
        private readonly ProcShare_LinkMatch _linkMatch;

        protected Processor_Base(Rule_Base rbBuild)
        {
            _lnRuleID = rbBuild.ID;
            _linkMatch = new ProcShare_LinkMatch(this, rbBuild.LinkMatch);
        }

        public Int64 RuleID => _lnRuleID;

        public int Index
        {
            get => _intIndex;
            internal set => _intIndex = value;
        }

        public ProcShare_LinkMatch LinkSelector => _linkMatch;

        public abstract void ApplyFilling(ContextLocation contextLocation,  ContextLink contextLink);
    }
}

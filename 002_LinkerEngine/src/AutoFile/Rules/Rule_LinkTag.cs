/*
 * Rule that tags matching links. The tags are kept in a TargetCollection owned by the rule, next
 * to a TagOperation that tells the processor what to do with them. CanExecute holds only when at
 * least one tag is listed, and a Processor_LinkTag is built from the rule on demand. Operation
 * changes pass their old value to the rule root through NotifyChange.
 */
using System;
using System.Xml.Serialization;
using Linker.Engine.AutoFile.Constants;
using Linker.Engine.AutoFile.Interfaces;
using Linker.Engine.AutoFile.RuleProcessors;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.Shared;

namespace Linker.Engine.AutoFile.Rules
{
    public class Rule_LinkTag : Rule_Base
    {
        private readonly TargetCollection _tagsFile;
        /// <summary>
        /// Not initialised, so a new rule starts at the enum's default value.
        /// </summary>
        private TagOperation _tagOperation;

        public Rule_LinkTag()
        {
            _tagsFile = new TargetCollection(this);
        }

        private Rule_LinkTag(Rule_LinkTag ruleCopy) : base(ruleCopy)
        {
            // Copies the tags into a new collection whose owner is the clone, which keeps the two
            // rules' tag lists independent.
            _tagsFile = new TargetCollection(this, ruleCopy._tagsFile);
            _tagOperation = ruleCopy._tagOperation;
        }

        [XmlIgnore] public override String TypeName => "Tag link(s)";

        [XmlIgnore] public override RuleType RuleType => RuleType.LinkTag;

        [XmlIgnore] public override Boolean CanExecute => _tagsFile.Count > 0;
        public TargetCollection TagsFile => _tagsFile;

        public TagOperation Operation
        {
            get => _tagOperation;
            set => SetAndNotifyChanging(ref _tagOperation, value, nameof(Operation), NotifyChange);
        }

        protected internal override Processor_Base CreateProcessor()
        {
            return new Processor_LinkTag(this);
        }

        protected internal override Rule_Base Clone()
        {
            return new Rule_LinkTag(this);
        }

        protected internal override void SetOwner(IItemContainer rcOwner)
        {
            if (Equals(Owner, rcOwner))
                return;
            var ruleFrom = Owner;
            base.SetOwner(rcOwner);
            var ruleTo = Owner;
        }
    }
}

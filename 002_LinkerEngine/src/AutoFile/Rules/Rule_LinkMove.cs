/*
 * Rule that moves or copies matching links to target folders. The folders are held in a
 * TargetCollection owned by the rule, together with the operation to apply. The rule can execute
 * only once at least one folder is listed. Changing Operation goes through SetAndNotifyChanging
 * with NotifyChange, so the old value is passed on to the rule root.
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
    public class Rule_LinkMove : Rule_Base
    {
        private readonly TargetCollection _foldersFile;
        /// <summary>
        /// Defaults to CopyTo.
        /// </summary>
        private FolderOperation _folderOperation = FolderOperation.CopyTo;

        public Rule_LinkMove()
        {
            _foldersFile = new TargetCollection(this);
        }

        private Rule_LinkMove(Rule_LinkMove ruleCopy) : base(ruleCopy)
        {
            // The clone gets its own collection, owned by the clone and filled from the source's
            // folders, so later edits to either rule's targets stay separate.
            _foldersFile = new TargetCollection(this, ruleCopy._foldersFile);
            _folderOperation = ruleCopy._folderOperation;
        }

        [XmlIgnore] public override String TypeName => "Move/copy link(s) to Folder(s)";

        [XmlIgnore] public override RuleType RuleType => RuleType.LinkMove;

        [XmlIgnore] public override Boolean CanExecute => _foldersFile.Count > 0;
        public TargetCollection FoldersFile => _foldersFile;

        public FolderOperation Operation
        {
            get => _folderOperation;
            set => SetAndNotifyChanging(ref _folderOperation, value, nameof(Operation), NotifyChange);
        }

        protected internal override Processor_Base CreateProcessor()
        {
            return new Processor_LinkMove(this);
        }

        protected internal override Rule_Base Clone()
        {
            return new Rule_LinkMove(this);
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

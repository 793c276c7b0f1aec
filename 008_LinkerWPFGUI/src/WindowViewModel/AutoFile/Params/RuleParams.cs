/*
 * Read-only pairing of a document with one rule, typed to the concrete rule class so editors reach
 * its specific settings without casting.
 */
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.Document;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.Params
{
    public class RuleParams<TRule> where TRule : Rule_Base
    {
        readonly LinkerDocument _linkerDocument;
        readonly TRule _ruleEdit;

        public RuleParams(LinkerDocument linkerDocument, TRule ruleEdit)
        {
            _linkerDocument = linkerDocument;
            _ruleEdit = ruleEdit;
        }

        public LinkerDocument Document => _linkerDocument;
        public TRule Rule => _ruleEdit;
    }
}

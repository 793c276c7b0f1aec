/*
 * Picks the editor view model for a rule from its RuleType, giving that editor a RuleParams that
 * holds the document and the rule cast to its concrete class.
 */
using Linker.Engine.AutoFile.Constants;
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.Document;


namespace Linker.WPFGUI.WindowViewModel.AutoFile.Mapper
{
    public static class RuleEditorViewFactory
    {
        public static ViewModel.RuleEditor_BaseModel ResolveModel(LinkerDocument linkerDocument, Rule_Base ruleBase)
        {
            // A null rule, and any RuleType not listed below, gives null, so callers must handle
            // having no editor.
            if (ruleBase == null)
                return null;
            switch (ruleBase.RuleType)
            {
                case RuleType.LinkDelete:
                    // The as cast leaves Rule null in the params if the object's class does not
                    // match its RuleType.
                    return new ViewModel.RuleEditor_LinkDeleteModel()
                    {
                        Parameters = new Params.RuleParams<Rule_LinkDelete>(linkerDocument, ruleBase as Rule_LinkDelete)
                    };
                case RuleType.LinkMove:
                    return new ViewModel.RuleEditor_LinkMoveModel()
                    {
                        Parameters = new Params.RuleParams<Rule_LinkMove>(linkerDocument, ruleBase as Rule_LinkMove)
                    };
                case RuleType.LinkTag:
                    return new ViewModel.RuleEditor_LinkTagModel()
                    {
                        Parameters = new Params.RuleParams<Rule_LinkTag>(linkerDocument, ruleBase as Rule_LinkTag)
                    };
                default:
                    return null;
            }
        }
    }
}

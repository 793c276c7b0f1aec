/*
 * Strips a matching link of every tag and every folder by clearing both sets on the shared
 * ContextLink.
 */
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.Navigation;

namespace Linker.Engine.AutoFile.RuleProcessors
{
    public class Processor_LinkDelete :
        Processor_Base
    {
        public Processor_LinkDelete(Rule_LinkDelete rbBuild) : base(rbBuild)
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public override void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink)
        {
            // Clearing again changes nothing, so repeated firing has no further effect.
            contextLink.LinkTags.Clear();
            contextLink.LinkFolders.Clear();
        }
    }
}

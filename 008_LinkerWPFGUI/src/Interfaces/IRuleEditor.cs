/*
 * Contract for an editor that exposes the AutoFile rule it works on.
 */
using Linker.Engine.Constant;
using Linker.Engine.Model;


namespace Linker.WPFGUI.Interfaces
{
    public interface IRuleEditor
    {
        Linker.Engine.AutoFile.Rules.Shared.Rule_Base Rule { get; }
    }
}

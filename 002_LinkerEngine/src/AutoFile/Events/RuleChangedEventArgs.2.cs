using WelmeLio.Core.Data.Model.Interface;

namespace Linker.Engine.AutoFile.Events
{
    /// <summary>
    /// Handler signature for a change to a single rule.
    /// </summary>
    public delegate void RuleChangedEventHandler(object sender, RuleChangedEventArgs e);
}

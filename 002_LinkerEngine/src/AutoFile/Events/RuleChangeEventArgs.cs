/*
 * Lists rule change actions and declares a handler whose sender is typed as AutoFiler rather than
 * object.
 */
using Linker.Engine.AutoFile.Rules.Interface;

namespace Linker.Engine.AutoFile.Events
{
	public enum RuleChangeAction
	{
		Added,
		Changed,
		Removed,
		Moved
	}

	public delegate void RuleChangeEventDelegate(AutoFiler sender, RuleChangeEventArgs args);
}

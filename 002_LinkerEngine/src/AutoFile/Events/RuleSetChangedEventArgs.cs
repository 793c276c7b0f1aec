/*
 * Handler signature for rule set change events, with an object sender.
 */
namespace Linker.Engine.AutoFile.Events
{
	public delegate void RuleSetChangedEventHandler(object sender, RuleSetChangedEventArgs e);
}

/*
 * Single-method contract that applies filing to a link, given its context location and its context
 * link.
 */
using Linker.Engine.Exchange.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;

namespace Linker.Engine.AutoFile.Interfaces
{
	public interface IRuleProcessor
	{
		void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink);
	}
}

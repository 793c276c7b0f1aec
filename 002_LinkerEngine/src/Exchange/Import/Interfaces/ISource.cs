/*
 * Import source contract: a single Process step that is driven with a monitor.
 */
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Exchange.Import.Interfaces
{
	public interface ISource
	{
		void Process(IMonitor monitor);
	}
}

/*
 * Sync task contract: a threading task that also reports which sync entity it handles.
 */
using WelmeLio.Core.Architecture.Threading;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;

namespace Linker.Engine.AsyncOperation.OnlineSync.Interfaces
{
	public interface ISyncTask : ITask
	{
		SyncEntity Entity { get; }
	}
}

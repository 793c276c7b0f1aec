/*
 * Carries a set of sync entity flags as the payload of an event. The value is fixed at
 * construction.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;

namespace Linker.Engine.AsyncOperation.OnlineSync.Events
{
    public class SyncEntitiesEventArgs
    {
        private readonly SyncEntity _syncEntity;

        public SyncEntitiesEventArgs(SyncEntity syncEntity)
        {
            _syncEntity = syncEntity;
        }

        public SyncEntity Entities
        {
            get => _syncEntity;
        }
    }
}

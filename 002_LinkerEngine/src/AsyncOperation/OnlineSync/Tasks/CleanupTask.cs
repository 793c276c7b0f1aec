/*
 * Removes orphaned folders, tags and links through a sync storage session opened by the manager,
 * and reports any failure back to the manager.
 */
using System;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using WelmeLio.Core.Architecture.Threading;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks
{
    internal class CleanupTask : BaseSyncTask
    {
        internal CleanupTask()
        {
        }

        protected internal override SyncEntity Entity => SyncEntity.None;

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            var sharedMan = tmManager as ILinkSyncManagerInt;

            // Without the manager interface there is no storage to open, so the task does nothing.
            if (sharedMan == null) return;

            try
            {
                using (var linkerStorage = sharedMan.LinkStorageOpen())
                {
                    linkerStorage.CleanOrphanedFolders();
                    linkerStorage.CleanOrphanedTags();
                    linkerStorage.CleanOrphanedLinks();
                }
            }
            catch (Exception e)
            {
                // The task's entity is None, so closing it clears no pending bits.
                sharedMan.SyncTaskReportError(this, e);
            }
        }
    }
}

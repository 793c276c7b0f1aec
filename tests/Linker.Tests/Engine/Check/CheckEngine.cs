using System;
using System.Threading;
using System.Threading.Tasks;
using Linker.Engine.Document;
using WelmeLio.Core.Architecture.Interface;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// Documents opened as DocumentMacros opens them in the zone of EngineZone, and waiting for
    /// what the background work stores
    /// </summary>
    public static class CheckEngine
    {
        /// <summary>
        /// A new document in a temporary folder, with a SynchronizationContext for completions
        /// </summary>
        public static LinkerDocument CreateDocument()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return DocumentMacros.CreateDocument(EngineZone.NewPath());
        }

        /// <summary>
        /// Runs a fetch of an AquisitionManager and gives its result once the callback has it
        /// </summary>
        public static object Fetch(Func<Action<ITracker>, ITracker> funcFetch)
        {
            TaskCompletionSource<ITracker> tcsDone = new TaskCompletionSource<ITracker>();
            ITracker tracker = funcFetch(t => tcsDone.TrySetResult(t));
            Assert.True(tcsDone.Task.Wait(15000), "Timed out waiting");
            Assert.Same(tracker, tcsDone.Task.Result);
            return tracker.Result;
        }

        /// <summary>
        /// Waits until the condition holds, failing after the timeout
        /// </summary>
        public static T WaitFor<T>(Func<T> funcValue, Func<T, bool> funcDone, int iTimeoutMs = 15000)
        {
            DateTime dtEnd = DateTime.UtcNow.AddMilliseconds(iTimeoutMs);
            T tValue = funcValue();
            while (!funcDone(tValue))
            {
                Assert.True(DateTime.UtcNow < dtEnd, "Timed out waiting");
                Thread.Sleep(50);
                tValue = funcValue();
            }
            return tValue;
        }
    }
}

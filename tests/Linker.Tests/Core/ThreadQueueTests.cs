/*
 * Runs a small thread queue end to end. A subclass of ThreadQueue exposes its protected task list
 * and thread start/stop, records finished task names in order and counts completions through a
 * CountdownEvent. The fact queues tasks at the back and the front, starts the worker and waits up
 * to five seconds for all completions, then stops the worker. The completion callback also checks
 * that each task ran with the queue as its manager.
 */
using System.Collections.Generic;
using System.Threading;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;
using Xunit;

namespace Linker.Tests.Core
{
    public class ThreadQueueTests
    {
        private class NamedTask : ITask
        {
            public string Name;
            public ITaskManager Manager;
            public bool IsExecuting() => false;
            /// <summary>
            /// Execute only stores the manager it receives, so OnTaskComplete can check which
            /// object ran the task.
            /// </summary>
            public void Execute(ITaskManager tmManager, ITaskExecutor teExecutor) => Manager = tmManager;
            public void Abandon() { }
        }

        private class Queue : ThreadQueue<NamedTask, ExecutorPool<NamedTask>>
        {
            public readonly List<string> Completed = new List<string>();
            public readonly CountdownEvent Finished;

            public Queue(int expected)
            {
                Finished = new CountdownEvent(expected);
                // With one required thread, tasks finish in the order they leave the list, which
                // is what the a, b, c assertion compares.
                Executor.RequiredThreads = 1;
            }

            public void Add(string name, bool front) => Task_List.Push(new NamedTask { Name = name }, front);
            public void Start() => Thread_Start();
            public void Stop() => Thread_Stop();

            protected override void OnTaskComplete(NamedTask task)
            {
                Assert.Same(this, task.Manager);
                // The lock guards the list because the callback may run on a worker thread while
                // the test thread later reads it.
                lock (Completed) Completed.Add(task.Name);
                Finished.Signal();
            }
        }

        [Fact]
        public void QueuedTasksRunFrontFirstAndReportCompletionToTheQueue()
        {
            using Queue queue = new Queue(3);
            queue.Add("b", false);
            queue.Add("c", false);
            // Pushed to the front, 'a' goes ahead of 'b' and 'c', giving the run order a, b, c.
            queue.Add("a", true);
            Assert.Equal(3, queue.TasksQueued);

            queue.Start();
            Assert.True(queue.IsRunning());
            // Wait returns false after 5000 ms if fewer than three signals arrived, so the fact
            // fails instead of hanging.
            Assert.True(queue.Finished.Wait(5000));

            Assert.Equal(new[] { "a", "b", "c" }, queue.Completed);
            Assert.Equal(0, queue.TasksQueued);

            queue.Stop();
            Assert.False(queue.IsRunning());
        }
    }
}

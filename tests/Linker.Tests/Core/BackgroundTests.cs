/*
 * Exercises the Background worker through LogJob. Jobs on one private worker run in start order,
 * and completion callbacks receive each job's tracker. A job that throws ends completed but
 * unsuccessful. Dispose marks the running job stopped, while queued jobs get their callback
 * without running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using Xunit;

namespace Linker.Tests.Core
{
    public class BackgroundTests
    {
        /// <summary>
        /// Shared between the test and the job: Log collects the values in run order, while Gate
        /// and Started, when set, let a test hold a job inside Execute.
        /// </summary>
        public class JobParams
        {
            public List<int> Log { get; set; }
            public int Value { get; set; }
            public ManualResetEventSlim Gate { get; set; }
            public ManualResetEventSlim Started { get; set; }
        }

        public class LogJob : IAsynAction<JobParams, string>
        {
            public void Initialise(Monitor<JobParams, string> monitor) => monitor.SetMessageTemplate("Job: <%Status%>");

            public void Execute(Monitor<JobParams, string> monitor)
            {
                monitor.Parameter.Started?.Set();
                // The wait is bounded, so a job whose gate is never set still ends after five
                // seconds.
                monitor.Parameter.Gate?.Wait(5000);
                // Throwing before the log step means the failing job leaves no entry, which is why
                // the expected log is 1, 2, 3.
                if (monitor.Parameter.Value < 0)
                    throw new InvalidOperationException("bad value");
                lock (monitor.Parameter.Log) monitor.Parameter.Log.Add(monitor.Parameter.Value);
                monitor.Result = "done " + monitor.Parameter.Value;
            }

            public void Abandon()
            {
            }
        }

        [Fact]
        public void JobsRunInStartOrderAndHandTheirResultToTheCallback()
        {
            using Background background = Background.CreatePrivate(ThreadPriority.Highest);
            List<int> log = new List<int>();
            List<ITracker<string>> completed = new List<ITracker<string>>();
            using CountdownEvent finished = new CountdownEvent(4);
            // Callbacks may come from the worker thread, hence the lock; the count of four also
            // needs the failing job's callback.
            Action<ITracker<string>> onComplete = t => { lock (completed) completed.Add(t); finished.Signal(); };

            ITracker<string> first = background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = 1 }, onComplete);
            background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = 2 }, onComplete);
            ITracker<string> failing = background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = -1 }, onComplete);
            background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = 3 }, onComplete);

            Assert.True(finished.Wait(5000));
            // The job with value 3 still runs after the failing one, so a throw does not stop the
            // queue.
            Assert.Equal(new[] { 1, 2, 3 }, log);
            Assert.Contains(first, completed);
            Assert.Equal("done 1", first.Result);
            Assert.True(first.IsSucessful());
            Assert.True(failing.IsCompleted());
            Assert.False(failing.IsSucessful());
        }

        [Fact]
        public void DisposeStopsTheRunningJobAndDropsTheQueuedOnes()
        {
            Background background = Background.CreatePrivate();
            List<int> log = new List<int>();
            using ManualResetEventSlim gate = new ManualResetEventSlim(false);
            using ManualResetEventSlim started = new ManualResetEventSlim(false);
            using ManualResetEventSlim queuedDone = new ManualResetEventSlim(false);

            ITracker<string> running = background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = 1, Gate = gate, Started = started });
            ITracker<string> queued = background.Start<LogJob, JobParams, string>(new JobParams { Log = log, Value = 2 }, _ => queuedDone.Set());
            Assert.True(started.Wait(5000));
            // Two tasks are held: the one blocked on the gate and the queued one.
            Assert.Equal(2, background.TaskCount);

            background.Dispose();
            Assert.False(((IMonitor)running).Running);
            // The gate is released only after Dispose, so the first job finishes its body and logs
            // 1, while the queued job never runs.
            gate.Set();

            Assert.True(queuedDone.Wait(5000));
            Assert.Equal(new[] { 1 }, log);
            Assert.False(queued.IsSucessful());
            Assert.Null(queued.Result);
        }
    }
}

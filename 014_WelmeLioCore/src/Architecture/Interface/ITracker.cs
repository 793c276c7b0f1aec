using System;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;

namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Handle of a queued job, returned when the job is started and handed to its completion
    /// callback; callers compare trackers by reference.
    /// </summary>
    public interface ITracker
    {
        /// <summary>
        /// The result the job set, or null while running or when it failed.
        /// </summary>
        object Result { get; }

        /// <summary>
        /// True once the job has finished, failed or been cancelled.
        /// </summary>
        bool IsCompleted();

        /// <summary>
        /// True when the job finished without an error and was not cancelled.
        /// </summary>
        bool IsSucessful();

        /// <summary>
        /// Asks the job to stop; its monitor reports not running from then on.
        /// </summary>
        void Cancel();

        /// <summary>
        /// The current status text built from the job's template, message and progress.
        /// </summary>
        string GetStatusMessage();

        /// <summary>
        /// Where the job stands
        /// </summary>
        Status Status { get; }

        /// <summary>
        /// When the job's state or progress last changed (UTC)
        /// </summary>
        DateTime? LastChange { get; }

        /// <summary>
        /// Milliseconds since the job's state or progress last changed
        /// </summary>
        int Age
        {
            get { return (int)Math.Min(int.MaxValue, (DateTime.UtcNow - LastChange.GetValueOrDefault(DateTime.UtcNow)).TotalMilliseconds); }
        }

        /// <summary>
        /// Steps done so far
        /// </summary>
        int TaskPosition { get; }

        /// <summary>
        /// Steps in all; 0 when not known
        /// </summary>
        int TaskSize { get; }
    }
}

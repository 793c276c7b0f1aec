/*
 * Runs an action and repeats it after any exception, allowing up to three retries, so four
 * attempts in total. Between attempts it waits a random 0 to 74 milliseconds; after the fourth
 * failure the last exception is rethrown to the caller.
 */
using System;
using System.Threading;

namespace Linker.Engine.Actions.Shared
{
    internal static class RetryHelper
    {
        #region class methods

        public static void Execute(System.Action actRetry)
        {
            var retryCount = 0;
            Random rnd = null;
            while (true)
            {
                try
                {
                    actRetry.Invoke();
                    break;
                }
                catch
                {
                    if (retryCount < 3)
                    {
                        retryCount++;
                        // The Random is created only on the first failure and seeded from a fresh
                        // GUID's hash.
                        rnd = rnd ?? new Random(Guid.NewGuid().GetHashCode());
                        Thread.Sleep(rnd.Next(0, 75));
                        continue;
                    }

                    // A bare throw rethrows the latest exception with its original stack trace.
                    throw;
                }
            }
        }

        #endregion //class methods
    }
}

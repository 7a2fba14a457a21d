using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// How a pane job is run by the RetryExecutor: how many times a failed run is started again,
    /// how long to wait before each new run, and whether the continuations go back to the
    /// caller's synchronization context (the UI thread).
    /// </summary>
    public class RetryStrategy
    {
        private RetryStrategy(bool continueOnCapturedContext, int retryCount, int interval)
        {
            ContinueOnCapturedContext = continueOnCapturedContext;
            RetryCount = retryCount;
            Interval = interval;
        }

        public bool ContinueOnCapturedContext { get; private set; }

        public int RetryCount { get; private set; }

        /// <summary>
        /// Milliseconds to wait before a new run.
        /// </summary>
        public int Interval { get; private set; }

        public static RetryStrategy Create(bool continueOnCapturedContext, int retryCount, int interval)
        {
            if (retryCount < 0)
                throw new ArgumentOutOfRangeException("retryCount");
            if (interval < 0)
                throw new ArgumentOutOfRangeException("interval");
            return new RetryStrategy(continueOnCapturedContext, retryCount, interval);
        }

        /// <summary>
        /// The 2.40 pane's spelling: the interval named retryInterval, and a job that runs once
        /// when no count is given.
        /// </summary>
        public static RetryStrategy Create(bool continueOnCapturedContext, uint retryCount = 0, int retryInterval = 500)
        {
            return Create(continueOnCapturedContext, (int)retryCount, retryInterval);
        }
    }
}

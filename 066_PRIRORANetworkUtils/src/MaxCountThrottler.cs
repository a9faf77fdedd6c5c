namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Lets the first <c>maxCount</c> requests through and throttles every later one until
    /// <see cref="ResetState"/> is called (used to log a repeated error only so many times).
    /// </summary>
    internal class MaxCountThrottler
    {
        private readonly int maxCount;
        private int count;

        public MaxCountThrottler(int maxCount)
        {
            this.maxCount = maxCount;
        }

        /// <summary>
        /// Counts the request; true once more than maxCount requests came since the last reset.
        /// </summary>
        public bool ShouldThrottle()
        {
            lock (this)
            {
                if (count >= maxCount)
                {
                    return true;
                }

                count++;
                return false;
            }
        }

        public void ResetState()
        {
            lock (this)
            {
                count = 0;
            }
        }
    }
}

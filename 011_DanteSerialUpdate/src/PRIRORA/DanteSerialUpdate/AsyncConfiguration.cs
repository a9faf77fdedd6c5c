using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Base class for all classes that support asynchronous configuration (i.e., configure and deconfigure operations).  
    /// </summary>
    public abstract class AsyncConfiguration : DisposableObject
    {
        /// <summary>
        /// Used to indicate that no configuration timeout is to be used.  
        /// </summary>
        public const int NoTimeout = -1;

        /// <summary>
        /// Constructor.  
        /// </summary>
        protected AsyncConfiguration() {}

        /// <summary>
        /// Indicates whether this instance had a configuration timeout set or not.
        /// </summary>
        public bool HasTimeout 
        {
            get
            {
                lock (this.lockObject)
                    return this.configurationTimeout.HasValue;
            }
        }

        /// <summary>
        /// Indicates whether the configuration timeout (if any) has elapsed or not.  
        /// </summary>
        public bool IsTimedOut
        {
            get
            {
                lock (this.lockObject)
                    return this.configurationTimeout.HasValue 
                        && this.configurationTimeout.Value < DateTime.Now;
            }
        }

        /// <summary>
        /// Sets a timeout indicating the maximum time that this configuration is allowed to take before timing out.  
        /// Note: to be called only from the ConfigureAsync and/or DeconfigureAsync methods.  
        /// </summary>
        /// <param name="timeoutMilliseconds">The timeout in milliseconds.  Pass in NoTimeout to remove any existing timeout.</param>
        protected void SetTimeoutTime(int timeoutMilliseconds)
        {
            if (timeoutMilliseconds == AsyncConfiguration.NoTimeout)
            {
                ResetTimeoutTime();
            }
            else
            {
                // Zero and negative values other than NoTimeout are rejected, because they would
                // mean a deadline already passed.
                if (timeoutMilliseconds <= 0)
                {
                    throw new ArgumentException("Invalid timeout.");
                }
                // The deadline is an absolute local time, so IsTimedOut compares against
                // DateTime.Now; for example 10000 ms set at 12:00:00 expires after 12:00:10.
                this.configurationTimeout = DateTime.Now + TimeSpan.FromMilliseconds(timeoutMilliseconds);
            }
        }

        /// <summary>
        /// Removes any configuration timeout.  
        /// Note: to be called only from the ConfigureAsync and/or DeconfigureAsync methods.  
        /// </summary>
        protected void ResetTimeoutTime()
        {
            // This write is not taken under lockObject, unlike the readers in HasTimeout and
            // IsTimedOut.
            this.configurationTimeout = null;
        }

        /// <summary>
        /// Configures the configuration (asynchronously). 
        /// </summary>
        /// <param name="timeoutMilliseconds">The timeout in milliseconds after which a configuration which has not completed will be considered timed out.  
        /// Pass in NoTimeout to indicate no timeout.</param>
        /// <returns>Whether the configuration was undertaken successfully.</returns>
        public abstract Task<bool> ConfigureAsync(int timeoutMilliseconds = AsyncConfiguration.NoTimeout);

        /// <summary>
        /// Configures the configuration (asynchronously), and blocks, waiting for the action to be completed, or for it to time out.  
        /// </summary>
        /// <param name="timeoutMilliseconds">The timeout in milliseconds after which a configuration which has not completed will be considered timed out.  
        /// Pass in NoTimeout to indicate no timeout.</param>
        /// <returns>Whether the configuration was undertaken successfully.</returns>
        public bool ConfigureAndWaitForCompletionOrTimeout(int timeoutMilliseconds = AsyncConfiguration.NoTimeout)
        {
            // The returned task is not awaited; completion is detected by polling it and
            // IsConfigured, which the derived class must set when the work finishes.
            var task = this.ConfigureAsync(timeoutMilliseconds);
            return WaitForCompletionOrTimeout(isConfiguring: true, task: task);
        }

        /// <summary>
        /// Deconfigures the configuration (asynchronously). 
        /// </summary>
        /// <returns>Whether the deconfiguration was undertaken successfully.</returns>
        public abstract Task<bool> DeconfigureAsync(int timeoutMilliseconds = AsyncConfiguration.NoTimeout);

        /// <summary>
        /// Deconfigures the configuration (asynchronously), and blocks, waiting for the action to be completed, or for it to time out.  
        /// </summary>
        ///<param name="timeoutMilliseconds">The timeout in milliseconds after which a configuration which has not completed will be considered timed out.  
        /// Pass in NoTimeout to indicate no timeout.</param>
        /// <returns>Whether the deconfiguration was undertaken successfully.</returns>
        public bool DeconfigureAndWaitForCompletionOrTimeout(int timeoutMilliseconds = AsyncConfiguration.NoTimeout)
        {
            var task = this.DeconfigureAsync(timeoutMilliseconds);
            return WaitForCompletionOrTimeout(isConfiguring: false, task: task);
        }

        /// <summary>
        /// Wait till the configuration action is completed, or the configuration has timed out.  
        /// </summary>
        /// <param name="isConfiguring">Whether the blocking action is configure.  Otherwise (false) it is deconfigure intended.  </param>
        /// <param name="task">The task the asynchronous call returned, or null.</param>
        /// <returns>Whether the configuration action was completed successfully.</returns>
        private bool WaitForCompletionOrTimeout(bool isConfiguring, Task<bool> task)
        {
            // A set timeout is cleared when the call completes; with no timeout set the loop
            // waits until the returned task completes.
            while ((HasTimeout || task?.IsCompleted == false) && !IsTimedOut && IsConfigured != isConfiguring)
            {
                Thread.Sleep(10);
            }
            // Success means IsConfigured matches the requested direction: true after configure,
            // false after deconfigure.
            return IsConfigured == isConfiguring;
        }

        /// <summary>
        /// Gets or sets whether the configuration is configured.  
        /// </summary>
        public bool IsConfigured { get; protected set; }
        /// <summary>
        /// Aborts the configuration process, transitioning the configuration back to an unconfigured state.  
        /// This is used generally when ConfigureAsync or DeconfigureAsync has stalled.  
        /// This method is thread-safe, and can be called while calling ConfigureAsync or DeconfigureAsync.  
        /// </summary>
        public abstract bool Abort();

        /// <summary>
        /// Dispose all unmanaged resources.  
        /// </summary>
        /// <param name="disposing">If <c>true</c>, cleanup managed objects and unmanaged resources.  If <c>false</c> clean-up unmanaged resources only.  </param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // A finalizer call or a repeated dispose skips local cleanup, but the base class
                // is still always called through the finally block.
                if (!disposing || this.isDisposed)
                {
                    return;
                }
                ResetTimeoutTime();
                this.isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private readonly object lockObject = new object();
        private volatile bool isDisposed;
        private DateTime? configurationTimeout;
    }
}

using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.WelveZo.Device;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib;


namespace DanteUpdateServer
{
    /// <summary>
    /// IxsaRio side Implementation of IDanteDeviceLock
    /// </summary>
    sealed class PathList : AsyncConfiguration
    {
        #region Construction & Destruction

        /// <summary>
        /// Constructor
        /// </summary>
        public PathList(IxsaRio ixsaRio)
        {
            // get device level component
            IxsaRioComponent component = ixsaRio.ComponentLookup.GetComponent(TreeNodeSerializer.currentCancel);

            // The component is looked up by a fixed key, so a device that does not expose it
            // cannot be managed at all and is rejected here.
            if (component == null)
            {
                throw new ArgumentException("Invalid remote device", "ixsaRio");
            }

            // convert to correct type
            m_stateRandomizer = component as TreeNodeSerializer;
            // A component found under the key but of another type is rejected too, so every later
            // call can rely on the typed field.
            if (m_stateRandomizer == null)
            {
                throw new ArgumentException("Invalid device protect component exposed by remote device", "ixsaRio");
            }

            // update base state
            bool state;
            // The starting state mirrors the device only when a state was actually received and it
            // is on; no received state counts as not configured.
            if (m_stateRandomizer.GetLastReceivedState(out state) && state)
            {
                IsConfigured = true;
            }
        }


        #endregion


        #region AsyncConfiguration implementation

        /// <summary>
        /// Configure this feature before starting PRIRORA
        /// </summary>
        /// <param name="timeoutMilliseconds">Timeout in milliseconds; -1 configures without waiting</param>
        /// <returns>Task whose result is true if configured successfully</returns>
        public override Task<bool> ConfigureAsync(int timeoutMilliseconds = -1)
        {
            ThrowIfDisposed();
            // Configuring twice sends nothing to the device and reports success at once.
            if (IsConfigured)
            {
                // already configured
                return Task.FromResult(true);
            }

            return ConfigureDeconfigure(true, timeoutMilliseconds);
        }


        /// <summary>
        /// Deconfigure this feature before locking command interface
        /// </summary>
        /// <param name="timeoutMilliseconds">Timeout in milliseconds; -1 deconfigures without waiting</param>
        /// <returns>Task whose result is true if deconfigured successfully</returns>
        public override Task<bool> DeconfigureAsync(int timeoutMilliseconds = -1)
        {
            ThrowIfDisposed();
            // Deconfiguring an already deconfigured feature also succeeds at once without
            // contacting the device.
            if (!IsConfigured)
            {
                // already deconfigured
                return Task.FromResult(true);
            }

            return ConfigureDeconfigure(false, timeoutMilliseconds);
        }


        /// <summary>
        /// Attempts to abort current configure/deconfigure operation.
        /// </summary>
        /// <returns>True if the configure operation is aborted; false otherwise.</returns>
        public override bool Abort()
        {
            // The field is copied to a local first because the completion handler can clear it on
            // another thread between the check and the call.
            TaskRunner<bool> runner = m_taskRunner;
            if (runner == null)
            {
                // False means no timed operation is running; an instant (-1) request never sets a
                // runner, so it cannot be aborted.
                return false;
            }

            runner.AbortTask();
            return true;
        }


        #endregion


        #region Helper Methods

        /// <summary>
        /// Uses the remote device to configure this feature
        /// </summary>
        private Task<bool> ConfigureDeconfigure(bool configure, int timeoutMilliseconds)
        {
            if (m_stateRandomizer == null)
            {
                // Callers receive a completed false task when the
                // component is gone or the request is refused.
                return Task.FromResult(false);
            }

            if (!m_stateRandomizer.RequestSetState(configure, false, true))
            {
                return Task.FromResult(false);
            }

            // With -1 the state is taken as changed as soon as the request is accepted, without
            // waiting for the device to confirm it.
            if (timeoutMilliseconds == -1)
            {
                // configure instantly
                IsConfigured = configure;
                return Task.FromResult(true);
            }

            AddinConverter task = new AddinConverter(m_stateRandomizer, configure);
            // The handler is attached before the task starts so a quick completion is not missed.
            task.Completing += HandleConfigureDeconfigureFinish;
            task.RunTask();
            SetTimeoutTime(timeoutMilliseconds);
            m_taskRunner = task;
            return task.GetTask();
        }


        /// <summary>
        /// Handles configure deconfigure task finished event
        /// </summary>
        private void HandleConfigureDeconfigureFinish(object sender, System.EventArgs e)
        {
            AddinConverter task = (AddinConverter)sender;
            task.Completing -= HandleConfigureDeconfigureFinish;
            
            // The state is flipped rather than set, so it stays correct only while at most one
            // configure or deconfigure task is in flight.
            if (task.PendingResult)
            {
                IsConfigured = !IsConfigured;
            }

            // Clearing the runner makes a later Abort return false and ends the timeout window.
            m_taskRunner = null;
            ResetTimeoutTime();
        }


        /// <summary>
        /// Throws if this object has been disposed
        /// </summary>
        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(typeof(PathList).ToString());
            }
        }

        #endregion


        #region DisposableObject Implementation


        /// <summary>
        /// Implements IDisposable
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && !m_disposed)
                {
                    // set fields to null
                    m_stateRandomizer = null;

                    // set m_disposed to true last
                    m_disposed = true;
                }
            }
            finally
            {
                // always call base dispose
                base.Dispose(disposing);
            }
        }

        #endregion


        #region Fields
        /// <summary>
        /// This feature's remote device component
        /// </summary>
        TreeNodeSerializer m_stateRandomizer;


        /// <summary>
        /// The task that is currently configuring or deconfiguring
        /// </summary>
        TaskRunner<bool> m_taskRunner;


        /// <summary>
        /// Facility for thread-safe disposing
        /// </summary>
        volatile bool m_disposed;

        #endregion
    }
}

using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DanteFacade;
using DanteFacade.ConMon;

using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.DanteSerialUpdate;

namespace DanteUpdateServer
{
    /// <summary>
    /// Manages the configuration for Dante devices using the ConMon Device PRIRORA.
    /// </summary>
    internal sealed class IxsaRioController : AsyncConfiguration
    {
        #region Private fields

        private DeviceProtectComponent _deviceProtectComponent;

        private TaskRunner<bool> _configurationTaskRunner;

        private volatile bool _disposed;

        #endregion

        /// <summary>
        /// Throws ArgumentException when the device exposes nothing under ProtectedValueId, or
        /// exposes a component of another type under that id.
        /// </summary>
        public IxsaRioController(IxsaRio ixsaRio)
        {
            // try to get the DeviceProtectComponent from the IxsaRio, if that doesn't exist we can't
            // complete the configuration and therefore must throw
            IxsaRioComponent component = ixsaRio.ComponentLookup.GetComponent(DeviceProtectComponent.ProtectedValueId);
            if (component == null)
            {
                throw new ArgumentException("Invalid remote device", "ixsaRio");
            }

            _deviceProtectComponent = component as DeviceProtectComponent;
            if (_deviceProtectComponent == null)
            {
                throw new ArgumentException("Invalid device protect component exposed by remote device",
                    "ixsaRio");
            }

            // Determine current state of device
            bool state;
            // If no state has been received yet, or the last state was false, IsConfigured keeps
            // its default.
            if (_deviceProtectComponent.GetLastReceivedState<bool>(out state))
            {
                if (state)
                    IsConfigured = true;
            }
        }

        #region AsyncConfiguration implementation

        /// <returns>A Task&lt;bool&gt; which indicates whether the the Configuration has succeeded or not</returns>
        /// <param name="timeoutMilliseconds">Optional. The timeout in milliseconds for the configuration to complete before abort, 
        /// negative for no timeout on configuration</param>
        /// <inheritdoc cref="AsyncConfiguration.ConfigureAsync(int)"/>
        /// <exception cref="ObjectDisposedException">Thrown if called when object is disposed, test with Disposed property</exception>
        public override Task<bool> ConfigureAsync(int timeoutMilliseconds = -1)
        {
            // Protect against accessing Configuration object after it has been disposed
            ThrowIfDisposed();

            // Is the device already configured? return fake completed task with true if so.
            if (IsConfigured)
            {
                // Already-completed task; no request is sent to the device.
                return Task.FromResult(true);
            }

            // Send configuration request and return task for awaiting response including optional timeout.
            // If the device fails to respond the task will be cancelled. If the configuration cannot be
            // completing either because it takes too long or the connection is lost then the configuration
            // should abort
            return ConfigureInternalAsync(true, timeoutMilliseconds);
        }

        /// <returns>A Task&lt;bool&gt; which indicates whether the the Deconfiguration has succeeded or not</returns>
        /// <param name="timeoutMilliseconds">Optional. The timeout in milliseconds for the deconfiguration to complete before abort, 
        /// negative for no timeout on configuration</param>
        /// <inheritdoc cref="AsyncConfiguration.DeconfigureAsync(int)"/>
        /// <exception cref="ObjectDisposedException">Thrown if called when object is disposed, test with Disposed property</exception>
        public override Task<bool> DeconfigureAsync(int timeoutMilliseconds = -1)
        {
            // Protect against accessing Configuration object after it has been disposed
            ThrowIfDisposed();

            // Is the device already de-configured? return fake completed task with true if so.
            if (!IsConfigured)
            {
                return Task.FromResult(true);
            }

            // Send de-configuration request and return task for awaiting response including optional timeout.
            // If the device fails to respond the task will be cancelled. If the configuration cannot be
            // completing either because it takes too long or the connection is lost then the configuration
            // should abort
            return ConfigureInternalAsync(false, timeoutMilliseconds);
        }

        /// <inheritdoc cref="AsyncConfiguration.Abort()"/>
        public override bool Abort()
        {
            // Read the field once into a local, so a completion that clears it between the null
            // test and AbortTask cannot cause a null dereference.
            TaskRunner<bool> taskRunner = _configurationTaskRunner;
            if (taskRunner != null)
            {
                taskRunner.AbortTask();
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// protect is true to configure and false to deconfigure. Returns a false result when the
        /// component has been released by Dispose or when the device refuses the request.
        /// With timeoutMilliseconds exactly -1 the requested state is taken as applied at once.
        /// </summary>
        private Task<bool> ConfigureInternalAsync(bool protect, int timeoutMilliseconds)
        {
            // Is the the Device Protect component null?
            if (_deviceProtectComponent == null)
            {
                return Task.FromResult(false);
            }

            // Make a request
            if (!_deviceProtectComponent.RequestSetState(protect, false, true))
            {
                return Task.FromResult(false);
            }

            // No timeout requested: take the requested state as applied and return.
            if (timeoutMilliseconds == -1)
            {
                // Only -1 takes this path; any other negative value goes on to run the task with
                // that value passed to SetTimeoutTime.
                IsConfigured = protect;
                return Task.FromResult(true);
            }

            // Setup TaskRunner
            var taskRunner = new ReferenceEventArgs(_deviceProtectComponent, protect);
            // Subscribe before RunTask so a completion raised during the run is not missed.
            taskRunner.Completing += OnTaskRunnerCompleting;

            // Run the task
            taskRunner.RunTask();

            // Optional set timeout
            // Set the timeout and start using it
            SetTimeoutTime(timeoutMilliseconds);

            // Stored only after RunTask and SetTimeoutTime, so an Abort that arrives before this
            // point returns false.
            _configurationTaskRunner = taskRunner;

            return taskRunner.GetTask();
        }

        /// <summary>
        /// Handle the completed task, release the stored reference to it and reset the timeout
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnTaskRunnerCompleting(object sender, EventArgs e)
        {
            ReferenceEventArgs taskRunner = (ReferenceEventArgs)sender;
            // Unsubscribe first so one runner can change the state at most once.
            taskRunner.Completing -= OnTaskRunnerCompleting;
            if (taskRunner.PendingResult)
            {
                // Toggles rather than assigning the requested value. This works because the
                // timeout path leaves IsConfigured unchanged until this point, so it still holds
                // the state from before the request.
                IsConfigured = !IsConfigured;
            }

            // Clearing the field makes Abort return false until another request starts.
            _configurationTaskRunner = null;

            ResetTimeoutTime();
        }

        /// <param name="disposing">Indicates whether the object is being disposed (true) or finalized (false).</param>
        /// <inheritdoc cref="DisposableObject.Dispose(bool)"/>
        protected override void Dispose(bool disposing)
        {
            // Base Dispose always runs, even when the early return below is taken.
            try
            {
                // if not disposing then this is a call from the destructor; nothing to do if already disposed
                if (!disposing || _disposed)
                    return;

                // release references to client ConMon PRIRORA Device if its listening to events
                _deviceProtectComponent = null;
                // Set only on an explicit Dispose; finalization never marks the object as
                // disposed.
                _disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException if this object is disposed
        /// Call at the start of methods that are fundamentally unsafe if the object has been disposed.
        /// </summary>
        [DebuggerStepThrough]
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                // The message is the full type name.
                throw new ObjectDisposedException(typeof(IxsaRioController).ToString());
            }
        }
    }
}

namespace DanteUpdateServer
{
	using System;
	using System.Diagnostics;
	using System.Threading.Tasks;
	using PRIRORA.DanteSerialUpdate;
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Device;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Asynchronous configuration of device protect mode using Dante PRIRORA vendor.
	/// </summary>
	internal sealed class DeviceProtectModeAsyncConfiguration : AsyncConfiguration
	{
		#region Fields

		private DeviceProtectModeComponent component;

		private TaskRunner<Boolean> waitTask;

		private volatile Boolean disposed;

		#endregion

		public DeviceProtectModeAsyncConfiguration(IxsaRio ixsaRio)
		{
			IxsaRioComponent deviceComponent = ixsaRio.ComponentLookup.GetComponent(
				DeviceProtectModeComponent.Url);
			if (deviceComponent == null)
			{
				throw new ArgumentException("Invalid remote device", "ixsaRio");
			}

			this.component = deviceComponent as DeviceProtectModeComponent;
			if (this.component == null)
			{
				throw new ArgumentException(
					"Invalid device protect component exposed by remote device", "ixsaRio");
			}

			Boolean configured;
			// A device that already reports protect mode on is treated as configured, and
			// ConfigureAsync then completes at once.
			if (this.component.GetLastReceivedState(out configured) && configured)
			{
				this.IsConfigured = true;
			}
		}

		/// <summary>
		/// Configures the Dante device to be ready for serial update.
		/// </summary>
		/// <returns>A task object.</returns>
		public override Task<Boolean> ConfigureAsync(Int32 timeoutMilliseconds = -1)
		{
			this.AssertNotDisposed();
			if (this.IsConfigured)
			{
				return Task.FromResult(true);
			}

			return this.SetDeviceProtectModeAsync(true, timeoutMilliseconds);
		}

		/// <summary>
		/// Deconfigures the Dante device so it is no longer ready for serial update.
		/// </summary>
		/// <returns>A task object.</returns>
		public override Task<Boolean> DeconfigureAsync(Int32 timeoutMilliseconds = -1)
		{
			this.AssertNotDisposed();
			if (!this.IsConfigured)
			{
				return Task.FromResult(true);
			}

			return this.SetDeviceProtectModeAsync(false, timeoutMilliseconds);
		}

		/// <summary>
		/// Aborts any ongoing configuration.
		/// </summary>
		/// <returns><c>true</c> if abortion could be performed; otherwise, <c>false</c>.</returns>
		public override Boolean Abort()
		{
			var currentWaitTask = this.waitTask;
			if (currentWaitTask == null)
			{
				return false;
			}

			currentWaitTask.AbortTask();
			return true;
		}

		/// <summary>
		/// Sets the device protect mode of the given Dante device.
		/// </summary>
		/// <param name="deviceProtectModeValue">The value to set.</param>
		/// <param name="timeoutMilliseconds">The timeout to wait before failing or -1 to avoid waiting.</param>
		/// <returns>Task for awaiting completion or timeout.</returns>
		private Task<Boolean> SetDeviceProtectModeAsync(Boolean deviceProtectModeValue, Int32 timeoutMilliseconds)
		{
			if (this.component == null)
			{
				// A completed false task means the request could not be sent.
				return Task.FromResult(false);
			}

			if (!this.component.RequestSetState(deviceProtectModeValue, false, true))
			{
				return Task.FromResult(false);
			}

			// If we are not waiting for the device protect mode to change, we conclude the operation right away.
			if (timeoutMilliseconds == -1)
			{
				this.IsConfigured = deviceProtectModeValue;
				return Task.FromResult(true);
			}

			var awaitTask =
				new DeviceProtectModeAwaitTask(this.component, deviceProtectModeValue);
			awaitTask.Completing += this.HandleWaitTaskCompleting;

			awaitTask.RunTask();
			// The timeout starts after the await task has been launched and is reset when that
			// task completes.
			this.SetTimeoutTime(timeoutMilliseconds);

			this.waitTask = awaitTask;
			return awaitTask.GetTask();
		}

		private void HandleWaitTaskCompleting(Object sender, EventArgs e)
		{
			var awaitTask = (DeviceProtectModeAwaitTask)sender;
			awaitTask.Completing -= this.HandleWaitTaskCompleting;
			if (awaitTask.PendingResult)
			{
				// A successful wait toggles IsConfigured, which only matches the requested value
				// because each operation requests the opposite of the current flag.
				this.IsConfigured = !this.IsConfigured;
			}

			this.waitTask = null;
			this.ResetTimeoutTime();
		}

		/// <summary>
		/// Disposes resources used by the given instance.
		/// </summary>
		/// <param name="disposing">Value indicating whether disposal is initiated by <see cref="IDisposable.Dispose"/>
		/// or from a destructor.</param>
		protected override void Dispose(Boolean disposing)
		{
			try
			{
				// Note: There's nothing to dispose when we're a destructor, so return immediately in that case.
				if (!disposing || this.disposed)
				{
					return;
				}

				this.component = null;

				// Uninitializes the class.
				this.disposed = true;
			}
			finally
			{
				// Dispose parent as well.
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough]
		private void AssertNotDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(typeof(DeviceProtectModeAsyncConfiguration).ToString());
			}
		}
	}
}

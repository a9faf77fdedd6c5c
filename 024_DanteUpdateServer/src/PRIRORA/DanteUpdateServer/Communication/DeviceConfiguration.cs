namespace PRIRORA.DanteUpdateServer.Communication
{
	using System;
	using System.Diagnostics;
	using DanteFacade.Browsing;
	using global::DanteUpdateServer;
	using PRIRORA.DanteSerialUpdate;
	using PRIRORA.WelveZo.Device;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Encapsulates Dante device configuration for serial update.
	/// </summary>
	public sealed class DeviceConfiguration : DisposableObject
	{
		#region Fields

		/// <summary>
		/// The default timeout for general operations needed for changing Dante device configuration.
		/// </summary>
		public const Int32 DefaultTimeoutMilliseconds = 1000;

		private static readonly TraceSource TraceSource = new SeverityTraceSource(
			"DeviceConfiguration", SourceLevels.Information);

		private Device device;

		private IxsaRio ixsaRio;

		private DeviceProtectModeAsyncConfiguration deviceProtectModeConfiguration;

		private Int32 stageTimeoutMilliseconds = DefaultTimeoutMilliseconds;

		#endregion

		internal DeviceConfiguration(Device device)
		{
			PriroraAssert.Assert(device != null, "device != null");
			IxsaRio priroraConMon = SerialUpdateManager.Instance.MessagingGateway.GetDevice(device);
			if (priroraConMon == null)
			{
				throw new ArgumentException(
					string.Format("No {0} is available for device", typeof(IxsaRio)), "device");
			}

			Device = device;
			this.ixsaRio = priroraConMon;
		}

		/// <summary>
		/// Gets the configured device.
		/// </summary>
		public Device Device
		{
			get
			{
				return this.device;
			}

			private set
			{
				this.device = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of milliseconds to wait for a configuration change to stage.
		/// </summary>
		public Int32 StageTimeoutMilliseconds
		{
			get
			{
				return this.stageTimeoutMilliseconds;
			}

			set
			{
				this.stageTimeoutMilliseconds = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the device is configured and ready for programming.
		/// </summary>
		public Boolean IsConfigured
		{
			get
			{
				return this.DeviceProtectModeConfiguration != null;
			}
		}

		private DeviceProtectModeAsyncConfiguration DeviceProtectModeConfiguration
		{
			get
			{
				return this.deviceProtectModeConfiguration;
			}

			set
			{
				this.deviceProtectModeConfiguration = value;
			}
		}

		/// <summary>
		/// Configures the given instance.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the configuration process succeeds or the device is already configured; otherwise,
		/// <c>false</c>.
		/// </returns>
		public Boolean Configure()
		{
			TraceSource.TraceEvent(TraceEventType.Start, 0, "Configure");
			try
			{
				// Configure device protect mode.
				this.DeconfigureDeviceProtectMode();
				if (!this.ConfigureDeviceProtectMode())
				{
					TraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"Configure failed: because configuration of device protect mode failed.");
					return false;
				}

				return true;
			}
			finally
			{
				TraceSource.TraceEvent(TraceEventType.Stop, 0, "Configure");
			}
		}

		/// <summary>
		/// Deconfigures the given instance.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the configuration process succeeds; <c>false</c> if the device is not configured.
		/// </returns>
		public Boolean Deconfigure()
		{
			TraceSource.TraceEvent(TraceEventType.Start, 0, "Deconfigure");
			try
			{
				// If the handle is null, we are not configured.
				if (!this.IsConfigured)
				{
					TraceSource.TraceEvent(TraceEventType.Warning, 0, "Deconfigure: not configured.");
					return false;
				}

				// Deconfigure device protect mode.
				return this.DeconfigureDeviceProtectMode();
			}
			finally
			{
				TraceSource.TraceEvent(TraceEventType.Stop, 0, "Deconfigure");
			}
		}

		private Boolean ConfigureDeviceProtectMode()
		{
			TraceSource.TraceEvent(TraceEventType.Start, 0, "ConfigureDeviceProtectMode");

			try
			{
				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"Engaging \"device protect mode\" at Dante device \"{0}\".",
					this.DeviceName);

				var deviceProtectModeConfiguration = new DeviceProtectModeAsyncConfiguration(this.ixsaRio);
				// Keep the configuration only when engagement succeeded, because IsConfigured
				// depends on this field being non-null.
				if (!deviceProtectModeConfiguration.ConfigureAndWaitForCompletionOrTimeout(this.StageTimeoutMilliseconds))
				{
					TraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"Failed to engage \"device protect mode\" at Dante device \"{0}\".",
						this.DeviceName);
					return false;
				}

				this.DeviceProtectModeConfiguration = deviceProtectModeConfiguration;

				TraceSource.TraceEvent(
					TraceEventType.Information,
					0,
					"ConfigureDeviceProtectMode for {0} completed successfully.",
					this.DeviceName);
				return true;
			}
			finally
			{
				TraceSource.TraceEvent(TraceEventType.Stop, 0, "ConfigureDeviceProtectMode");
			}
		}

		private bool DeconfigureDeviceProtectMode()
		{
			if (this.DeviceProtectModeConfiguration == null)
			{
				return false;
			}

			TraceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"Disengaging \"device protect mode\" at Dante device \"{0}\".",
				this.DeviceName);

			// The configuration object stays in place even after it is disengaged, so IsConfigured
			// still reports true and Deconfigure can be called again.
			if (!this.DeviceProtectModeConfiguration.DeconfigureAndWaitForCompletionOrTimeout(this.StageTimeoutMilliseconds))
			{
				TraceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Failed to disengage \"device protect mode\" at Dante device \"{0}\".",
					this.DeviceName);
				return false;
			}

			TraceSource.TraceEvent(
				TraceEventType.Information,
				0,
				"DeconfigureDeviceProtectMode for {0} completed successfully.",
				this.DeviceName);
			return true;
		}

		private String DeviceName
		{
			get
			{
				return this.Device.Name;
			}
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
				if (disposing)
				{
					// Dispose managed objects.
					this.Device = null;
					this.ixsaRio = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}

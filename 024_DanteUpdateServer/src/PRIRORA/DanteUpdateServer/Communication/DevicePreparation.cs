namespace PRIRORA.DanteUpdateServer.Communication
{
	using System;
	using System.Diagnostics;
	using System.Threading;
	using System.Threading.Tasks;
	using DanteFacade.Browsing;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Provides functionality used for preparing Dante devices for serial update.
	/// </summary>
	public sealed class DevicePreparation
	{
		private static readonly Lazy<DevicePreparation> Lazy = new Lazy<DevicePreparation>(() => new DevicePreparation());

		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
			"DevicePreparation", SourceLevels.Information);

		private DevicePreparation()
		{
		}

		/// <summary>
		/// Gets the singleton instance of the <see cref="DevicePreparation"/> class.
		/// </summary>
		/// <value>The singleton instance of the <see cref="DevicePreparation"/> class.</value>
		public static DevicePreparation Instance
		{
			get
			{
				return Lazy.Value;
			}
		}

		/// <summary>
		/// Instantiates a preparation task operation for serial update of the given Dante device.
		/// </summary>
		/// <param name="device">The device to prepare.</param>
		/// <param name="timeoutMilliseconds">The timeout to use in various operations.</param>
		/// <param name="cancellationTokenSource">The cancellation token source to use.</param>
		/// <returns>A device preparation task.</returns>
		public Task<DeviceConfiguration> PrepareDeviceForSerialUpdateAsync(
			Device device, Int32 timeoutMilliseconds, CancellationTokenSource cancellationTokenSource)
		{
			PriroraAssert.Assert(device != null, "device != null");
			PriroraAssert.Assert(cancellationTokenSource != null, "cancellationTokenSource != null");

			// The token only stops the work from starting if it is canceled before the task is
			// scheduled; once preparation is running it is not interrupted.
			return Task.Factory.StartNew(
				() =>
				{
					ThreadManager.AddAndSetDebugName(
						"DanteUpdateServer.Communication.DevicePreparation.PrepareDeviceForSerialUpdateAsync");
					try
					{
						return this.PrepareDeviceForSerialUpdate(
							device,
							timeoutMilliseconds);
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				},
				cancellationTokenSource.Token);
		}

		/// <summary>
		/// Prepares the specified device for serial update.
		/// </summary>
		/// <param name="device">The device to prepare.</param>
		/// <param name="timeoutMilliseconds">The timeout to use in various operations.</param>
		/// <returns>A device configuration object representing the configured Dante device.</returns>
		public DeviceConfiguration PrepareDeviceForSerialUpdate(Device device, Int32 timeoutMilliseconds)
		{
			TraceSource.TraceEvent(
				TraceEventType.Information, 0, "Preparing Dante device {0} for serial update.", device.Name);
			var deviceConfiguration = new DeviceConfiguration(device) { StageTimeoutMilliseconds = timeoutMilliseconds };
			// A failed Configure yields null instead of an exception; ProgramTarget turns this
			// into FailedToEstablishComms.
			if (!deviceConfiguration.Configure())
			{
				return null;
			}

			return deviceConfiguration;
		}

		/// <summary>
		/// Sets up and continues the device preparation so that we ensure to disable protect mode at the end.
		/// </summary>
		/// <param name="deviceConfigurationTask">The task representing the device preparation.</param>
		/// <returns>A cleanup task runner instance.</returns>
		public CleanupTaskRunner ScheduleCleanup(Task<DeviceConfiguration> deviceConfigurationTask)
		{
			PriroraAssert.Assert(deviceConfigurationTask != null);
			// The runner starts immediately and waits in the background for the given task to
			// finish before deconfiguring.
			var cleanupTaskRunner = new CleanupTaskRunner(deviceConfigurationTask);
			cleanupTaskRunner.RunTask();
			return cleanupTaskRunner;
		}
	}
}

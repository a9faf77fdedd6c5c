using DanteFacade.ConMon;
using DanteSerialUpdate;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace PRIRORA.DanteSerialUpdate
{
	/// <inheritdoc />
	/// <summary>
	/// Subscribe to a set of devices over ConMon.
	/// </summary>
	public sealed class DeviceSubscriptionsConfiguration : AsyncConfiguration
	{
		/// <summary>
		/// Serialises Configure, Deconfigure and Abort so only one configurationTask exists at a
		/// time.
		/// </summary>
		private readonly object asyncConfigurationLock = new object();
		private volatile bool disposed;
		private PRIRORA.DanteDotNet.ConMon.Client client;
		private TaskRunner<bool> configurationTask;
		private readonly string deviceName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="client">Client</param>
		/// <param name="deviceName">Device to subscribe to</param>
		public DeviceSubscriptionsConfiguration(PRIRORA.DanteDotNet.ConMon.Client client, string deviceName)
		{
			this.client = client;
			this.deviceName = deviceName;
		}

		/// <inheritdoc />
		/// <summary>
		/// Subscribe to a set of devices
		/// </summary>
		/// <param name="timeoutMilliseconds">Maximum time to wait for configuration to complete, less than 0 is wait forever</param>
		/// <returns>
		/// If already configured or a configuration is already in progress, return null.
		/// Returns a task which resolves to true if devices were subscribed, false if otherwise.
		/// </returns>
		public override Task<bool> ConfigureAsync(int timeoutMilliseconds = -1)
		{
			ObjectDisposedExceptionIfDisposed();

			lock (asyncConfigurationLock)
			{
				if (configurationTask != null)
				{
					return null; // already have a configuration in progress
				}

				if (IsConfigured)
				{
					return null;
				}

				var getDescriptorResult = new SerialDataSubscriber();
				getDescriptorResult.Completing += OnConfigureCompleting;

				getDescriptorResult.RunTask();
				// The task is running before the timeout is set, so the timeout counts from just
				// after start.
				SetTimeoutTime(timeoutMilliseconds);

				if (!SubscribeToDevices(getDescriptorResult.OnSubscriptionRequestCompleted))
				{
					// The subscribe request was refused, so the started task is aborted and
					// callers get null rather than a task that would never complete.
					getDescriptorResult.AbortTask();
					return null;
				}

				configurationTask = getDescriptorResult;
				return getDescriptorResult.GetTask();
			}
		}

		/// <inheritdoc />
		/// <summary>
		/// Unsubscribe from a set of devices
		/// </summary>
		/// <param name="timeoutMilliseconds">Maximum time to wait for configuration to complete, less than 0 is wait forever</param>
		/// <returns>
		/// If not configured or a configuration is already in progress, return null.
		/// Returns a task which resolves to true if devices were unsubscribed, false if otherwise.
		/// </returns>
		public override Task<bool> DeconfigureAsync(int timeoutMilliseconds = -1)
		{
			ObjectDisposedExceptionIfDisposed();

			lock (asyncConfigurationLock)
			{
				if (configurationTask != null)
				{
					return null; // already have a configuration in progress
				}

				if (!IsConfigured)
				{
					return null; // already finished with this.
				}

				var getDescriptorResult = new SerialDataUnsubscriber();
				getDescriptorResult.Completing += OnDeconfigureCompleting;

				getDescriptorResult.RunTask();
				SetTimeoutTime(timeoutMilliseconds);

				if (!UnsubscribeFromDevices(getDescriptorResult.OnUnsubscriptionRequestCompleted))
				{
					getDescriptorResult.AbortTask();
					return null;
				}

				configurationTask = getDescriptorResult;
				return getDescriptorResult.GetTask();
			}
		}

		/// <inheritdoc />
		/// <summary>
		///     Abort configurationTask while inprogress without firing notification.
		/// </summary>
		/// <returns>When configurationTask aborted return true. Return false when there is no running requests.</returns>
		public override bool Abort()
		{
			lock (asyncConfigurationLock)
			{
				if (configurationTask == null)
				{
					return false;
				}

				configurationTask.AbortTask();
				// Aborting always leaves the object unconfigured, even when a deconfigure was in
				// progress.
				IsConfigured = false;
				return true;
			}
		}

		private bool SubscribeToDevices(DanteFacade.RequestCallback<SubscriptionRequest> callback)
		{
			var conMonClient = client.DeviceChannelSubscriber;
			return conMonClient.Subscribe(new SubscriptionRequest(ChannelType.Serial, deviceName) { Callback = callback });
		}

		private bool UnsubscribeFromDevices(DanteFacade.RequestCallback<SubscriptionRequest> callback)
		{
			var conMonClient = client.DeviceChannelSubscriber;
			return conMonClient.Unsubscribe(new SubscriptionRequest(ChannelType.Serial, deviceName) { Callback = callback });
		}

		/// <summary>
		/// Runs on completion under asyncConfigurationLock, so it clears configurationTask only
		/// after the locked method that started the task has stored it.
		/// </summary>
		private void OnConfigureCompleting(object sender, EventArgs e)
		{
			var result = (SerialDataSubscriber) sender;
			result.Completing -= OnConfigureCompleting;
			lock (asyncConfigurationLock)
			{
				// A failed subscription leaves IsConfigured false, so ConfigureAsync may be called
				// again.
				if (result.PendingResult)
				{
					IsConfigured = true;
				}

				configurationTask = null;
				ResetTimeoutTime();
			}
		}

		private void OnDeconfigureCompleting(object sender, EventArgs e)
		{
			var result = (SerialDataUnsubscriber) sender;
			result.Completing -= OnDeconfigureCompleting;
			lock (asyncConfigurationLock)
			{
				if (result.PendingResult)
				{
					IsConfigured = false;
				}

				configurationTask = null;
				ResetTimeoutTime();
			}
		}

		/// <inheritdoc />
		/// <summary>
		///     Dispose members.
		/// </summary>
		/// <param name="disposing">Indicating whether or not disposing has been invoked</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Repeated or finaliser-driven calls skip the cleanup but still reach the base
				// Dispose.
				if (!disposing || disposed)
				{
					return;
				}

				client = null;
				configurationTask = null;
				disposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough]
		private void ObjectDisposedExceptionIfDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(typeof(DeviceSubscriptionsConfiguration).ToString());
			}
		}
	}
}

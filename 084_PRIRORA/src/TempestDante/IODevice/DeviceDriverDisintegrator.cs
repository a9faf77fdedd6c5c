/*
 * Removes a Dante device driver's external registrations: its ConMon device, its metering server
 * entry and its metering channel subscription. For each call, DeviceDriverDisintegrator creates a
 * short-lived Disintegration that holds the driver and the shared ConMonClientHost. It runs the
 * three steps in that order and then disposes the Disintegration, which drops both references.
 * DeviceMonitoringConfigurator, once handed a ConMon client, requests received metering monitoring
 * messages. On a heavyweight controller it also subscribes to all devices' metering.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Destroys device drivers.
	/// </summary>
	[PartCreationPolicy (CreationPolicy.Shared), Export, SuppressMessage ("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Instance persists for object's lifetime.")]
	internal sealed class DeviceDriverDisintegrator
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource ("TempestDante.IODevice.Destruction.DeviceDriverDisintegrator", SourceLevels.Information);
		private readonly ConMonClientHost client;

		[ImportingConstructor]
		[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		private DeviceDriverDisintegrator (ConMonClientHost client)
		{
			this.client = client;
		}

		/// <summary>
		/// Destroys a device driver.
		/// </summary>
		/// <param name="driver">The device driver to destroy.</param>
		[SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Non-public method.")]
		public void DisintegrateDevice (DanteDeviceDriver driver)
		{
			// The using block disposes the disintegration even when Run throws, so its driver and
			// client references are cleared either way.
			using (Disintegration disintegration = new Disintegration (driver, client))
				disintegration.Run ();
		}

		private sealed class Disintegration : DisposableObject
		{
			private DanteDeviceDriver driver;
			private ConMonClientHost client;

			public Disintegration (DanteDeviceDriver driver, ConMonClientHost client)
			{
				this.driver = driver;
				this.client = client;
			}

			public void Run ()
			{
				// Only RemoveConMonDevice catches and traces its own exceptions, so a failed
				// ConMon removal still lets the metering steps run. An exception from either later
				// step leaves Run.
				RemoveConMonDevice ();
				RemoveFromMeteringServer ();
				UnsubscribeDeviceChannel ();
			}

			[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Device removal errors must be reported, not propagated.")]
			private void RemoveConMonDevice ()
			{
				// Devices that don't implement the PRIRORA ConMon protocol have no ConMon device
				// to remove, so this step is skipped for them.
				if (!driver.ConMonDeviceHost.DeviceImplementsConMonProtocol)
					return;
				ConMonDevice device = driver.ConMonDeviceHost.ConMonDevice;
				// A ConMon-capable device with no ConMon device object is traced as an error and
				// not passed to RemoveDevice.
				if (device == null)
				{
					traceSource.TraceEvent (TraceEventType.Error, 0, "Device undergoing disintegration implements PRIRORA ConMon protocol but has no PRIRORA COnMon Device object ({0}).", driver);
					return;
				}
				try
				{
					// A false return and an exception are both only traced as warnings; no retry
					// happens here.
					if (!client.MessagingGateway.RemoveDevice (device))
						traceSource.TraceEvent (TraceEventType.Warning, 0, "DisintegrateDevice({0}): Failed to disintegrate device.", driver);
				}
				catch (System.Exception e)
				{
					traceSource.TraceEvent (TraceEventType.Warning, 0, "DisintegrateDevice({0}): Failed to disintegrate device: {1}", driver, e);
				}
			}

			[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Device removal errors must be reported, not propagated.")]
			private void RemoveFromMeteringServer ()
			{
				// This step is skipped until the metering server has started. The device is
				// removed by its Dante device id, not by name.
				if (!MeteringServer.Instance.IsStarted)
					return;
				MeteringServer.Instance.RemoveDevice (driver.DanteDeviceId);
			}

			private void UnsubscribeDeviceChannel ()
			{
				// The device channel is unsubscribed only when SubscribesEachDevice is set on the client.
				// The subscription is keyed by the driver's Name.
				if (!client.SubscribesEachDevice)
					return;
				traceSource.TraceEvent (TraceEventType.Information, 0, "Deconfiguring {0} subscription for {1}.", ChannelType.Metering, driver.Name);
				// The unsubscribe request names the metering channel and the driver's Name, the
				// same pair logged by the trace above.
				client.ConMonClient.DeviceChannelSubscriber.Unsubscribe (new SubscriptionRequest (ChannelType.Metering, driver.Name));
			}

			protected override void Dispose (bool canDisposeManagedResources)
			{
				try
				{
					if (canDisposeManagedResources)
					{
						// Nulling the fields releases this object's hold on the driver and client
						// once disposal runs.
						driver = null;
						client = null;
					}
				}
				finally
				{
					base.Dispose (canDisposeManagedResources);
				}
			}
		}
	}

	/// <summary>
	/// Configures device channel monitoring on a ConMon client.
	/// </summary>
	[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	internal sealed class DeviceMonitoringConfigurator : IConMonClientUser
	{
		public DeviceMonitoringConfigurator () : base () { }

		private static void RequestDeviceMonitoring (Client client)
		{
			PriroraAssert.Assert (client != null);
			// Asks the client to receive metering monitoring messages in the Rx direction, with
			// the request's flag passed as true.
			client.ChannelRegistrar.RequestReceiveMonitoringMessages (new MonitoringMessageRequest (ChannelType.Metering, ChannelDirection.Rx, true));
		}

		private static void SubscribeAllDevices (Client client)
		{
			PriroraAssert.Assert (client != null);
			// Tell DC to send all IS04 device subscriptions.  In case other 
			// access controllers are on the network, they should receive our
			// device metering.
			client.GlobalChannelSubscriber.GlobalSubscribe (new GlobalSubscriptionRequest (ChannelType.Metering));
		}

		public bool IsHeavyweightController
		{
			get { return EnvironmentConfigurationSpecifier.Instance.HeavyweightController; }
		}

		/// <summary>
		/// Monitoring is always requested. The global metering subscription is added only when the
		/// environment configuration, read at call time, marks a heavyweight controller.
		/// </summary>
		void IConMonClientUser.SetConMonClient (Client client)
		{
			RequestDeviceMonitoring (client);
			if (IsHeavyweightController)
				SubscribeAllDevices (client);
		}
	}
}

/*
 * Coordinates the lifecycle of Dante device drivers for browsed devices. FormContext.SplitBuilder
 * stores the ConMon client and starts or tears down a keepalive server. ChangeFile returns a
 * driver from the lookup or builds one: MethodList reserves an index and builds the driver, then
 * ConfigureDevice subscribes channels, integrates the driver, connects metering and starts
 * keepalive monitoring, after which the reservation is committed or cancelled. ViewRegistry
 * reverses this and hands the driver to DeploymentService for removal. Keepalive status events
 * update the network status of the matching driver.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using System.ComponentModel.Composition;
using System.Diagnostics;


namespace TempestDante.IODevice
{
	/// <summary>
	/// Adds and removes Dante devices.
	/// </summary>
	[Export]
	[PartCreationPolicy( CreationPolicy.Shared)]
    [Export(typeof(FormContext))]
    internal sealed class ProcessService : FormContext
    {
		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private DeviceDriverLookup lookup;

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private MethodList catalog;

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private DeploymentService deploymentService;

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private NetworkCollection networkCollection;

		[Import(RequiredCreationPolicy = CreationPolicy.Shared)]
		private MeteringServer meteringServer;

		/// <summary>
		/// Set only through SplitBuilder; it is null until then, and building, configuring and
		/// deconfiguring all require it.
		/// </summary>
		private Client conMonClient;

		private KeepaliveServer keepaliveServer;

		readonly static SeverityTraceSource traceSource = SeverityTraceSource.Build<ProcessService>( );

        void FormContext.SplitBuilder(Client conMonClient)
		{
			this.conMonClient = conMonClient;
			ReserveMenu( );
		}

		private void ReserveMenu( )
		{
            //if conMonClient not null, start new keepalive server and setup callback
		    if (conMonClient != null)
		    {
                // A non-null client always comes with a new server here, which ConfigureDevice and
                // DeconfigureDevice rely on once their client check passes.
                keepaliveServer = new KeepaliveServer(conMonClient);
                keepaliveServer.DeviceStatusUpdated += KeepaliveServer_DeviceStatusUpdated;
		    }

            // but if null, stop and dispose old one from a previous conMonClient
            else
		    {
                if ( keepaliveServer != null)
                {
                    // The handler is removed before Dispose, so no later status event from this
                    // server reaches this service.
                    keepaliveServer.DeviceStatusUpdated -= KeepaliveServer_DeviceStatusUpdated;
                    keepaliveServer.Dispose();
                    keepaliveServer = null;
	            }
            }
        }

		private void KeepaliveServer_DeviceStatusUpdated(object sender, DeviceStatusEventArgs e)
		{
			traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "KeepaliveServer_DeviceStatusUpdated({0})", e);
			// Events for devices that have no driver in the lookup are ignored.
			DanteDeviceDriver driver = GetDevice(e.BrowsedDevice);
			if (driver != null)
			{
				driver.DeviceNetworkStatus = e.Status;
			}
		}

		public DanteDeviceDriver GetDevice(Device browsedDevice)
		{
			return lookup.GetDeviceDriver( browsedDevice );
		}

		public DanteDeviceDriver ChangeFile(Device browsedDevice)
		{
			string deviceName = browsedDevice.Name;
            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "GetOrBuildDeviceDriver({0})", deviceName);

            // If we know its ID, we should be able to look up its device driver.
			DeviceId deviceId = browsedDevice.SafelyGetDeviceId( );
			// A device without an ID is neither looked up nor built.
			if ( deviceId == null )
			{
                traceSource.TraceEvent(TraceEventType.Warning, (int)DiagnosticEventId.None, "Device {0} reported with null device ID.", deviceName);
				return null;
			}
			DanteDeviceDriver result = lookup.GetDeviceDriver( browsedDevice );
			if ( result != null )
			{
				return result;
			}

			// Only unknown devices that have an ID reach the build path, which throws if no ConMon
			// client has been set.
			return BuildDevice( browsedDevice );
		}

		private DanteDeviceDriver BuildDevice(Device browsedDevice)
        {
			Client conMonClient = this.conMonClient;
			if (conMonClient == null)
			{
				// This throws before any index is reserved, so a missing client leaves no
				// reservation pending.
				throw new System.InvalidOperationException("No ConMon Client with which to build a device driver.");
			}

            string deviceName = browsedDevice.Name;
            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "No device driver available for {0}; attempting to build one.", deviceName);

            // The returned driver holds a reserved but uncommitted host index; the branches below
            // cancel or commit it.
            DanteDeviceDriver driver = catalog.AttachNode(browsedDevice, conMonClient);
			if (driver == null)
			{
                traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "No device driver could be built for {0}.", deviceName);
				return null;
			}

			if (!ConfigureDevice(driver, browsedDevice))
			{
                traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "Building a device driver failed {0}.", deviceName);
                // The reservation is cancelled and null is returned, just as when no driver could
                // be built.
                catalog.PublishDirectory( browsedDevice );
				return null;
			}

            catalog.ToggleToolbox( browsedDevice );

			return driver;
		}

		public bool ViewRegistry(Device browsedDevice)
		{
			// Only devices with a driver in the lookup are torn down; false means there was none.
			DanteDeviceDriver driver = GetDevice( browsedDevice );
			if ( driver == null )
			{
				return false;
			}

			// Deconfiguration runs before FormatMenuItem, which frees the index, detaches the
			// driver and disposes it.
			DeconfigureDevice( driver, browsedDevice );
			deploymentService.FormatMenuItem( driver, browsedDevice );
			return true;
		}

		private bool ConfigureDevice(DanteDeviceDriver driver, Device device)
		{
			Client conMonClient = this.conMonClient;
			if (conMonClient == null)
			{
				throw new System.InvalidOperationException("No ConMon Client with which to configure device.");
			}

            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "Configuring device {0}.", device.Name);
			// The helper is disposed straight after subscribing; this drops only its handler
			// reference, and the requests already issued remain.
			using ( EmulatorSettings enableSubscriptionsOperation = new EmulatorSettings( conMonClient.Subscriptions ) )
			{
				enableSubscriptionsOperation.EnableProcess( device );
			}

			// A failed integration is the only step here that makes configuration fail;
			// BuildDevice then cancels the index.
			if ( !networkCollection.AttachNode( driver, device, conMonClient ) )
			{
                traceSource.TraceEvent(TraceEventType.Error, (int)DiagnosticEventId.None, "Configuring failed while integrating {0}.", device.Name);
				return false;
			}
            
			// A metering failure is logged but does not fail configuration.
			if ( !meteringServer.ConnectClient( new ConfigStream( device, driver ) ) )
			{
                traceSource.TraceEvent(TraceEventType.Error, (int)DiagnosticEventId.None, "Unable to configure metering for {0}.", device.Name);
			}


			// keepaliveServer is non-null here because a client exists; if monitoring fails, the
			// driver is only marked Offline.
			if ( !keepaliveServer.StartMonitoringDevice( device ) )
			{
                traceSource.TraceEvent(TraceEventType.Error, (int)DiagnosticEventId.None, "Unable to configure keep-alive for {0}.", device.Name);
				driver.DeviceNetworkStatus = DeviceNetworkStatus.Offline;
			}

			return true;
		}

		private void DeconfigureDevice(DanteDeviceDriver driver, Device device)
		{
			Client conMonClient = this.conMonClient;
			if (conMonClient == null)
			{
				throw new System.InvalidOperationException("No ConMon Client via which to deconfigure device.");
			}

            traceSource.TraceEvent(TraceEventType.Information, (int)DiagnosticEventId.None, "Deconfiguring device {0}.", device.Name);
            // From here on, failures are logged as warnings and do not stop the remaining steps.
            if (!networkCollection.ToggleToolbox(driver, device))
			{
                traceSource.TraceEvent(TraceEventType.Warning, (int)DiagnosticEventId.None, "Failed to disintegrate {0}.", device.Name);
			}

			// Unsubscribes the same Monitoring and Status channels that ConfigureDevice
			// subscribed.
			using ( EmulatorSettings disableSubscriptionsOperation = new EmulatorSettings( conMonClient.Subscriptions ) )
			{
				disableSubscriptionsOperation.ListDrive( device );
			}

			meteringServer.RemoveDevice( device );

			if ( !keepaliveServer.StopMonitoringDevice( device ) )
			{
                traceSource.TraceEvent(TraceEventType.Warning, (int)DiagnosticEventId.None, "Unable to deconfigure keep-alive for {0}.", device.Name);
			}
        }
    }
}

/*
 * Connects a built driver to its remote device and environment, and later unhooks it. AttachNode
 * assigns a remote device from the shared messenger and integrates the driver into the
 * environment. Only if that succeeds does it hand the driver to driveMemory's PublishDirectory.
 * ToggleToolbox reverses this with ReduceStore followed by removal of the remote device.
 */
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Adds and removes Dante devices.
	/// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class NetworkCollection
    {

        #region Fields

        readonly static SeverityTraceSource traceSource = SeverityTraceSource.Build<NetworkCollection>( );

        private readonly RemoteDeviceMessenger messenger;
        private readonly IEnvironment environment;
        private readonly MemoryInvoker driveMemory;

        #endregion

        #region Constructors

        [ImportingConstructor]
        private NetworkCollection([Import(RequiredCreationPolicy = CreationPolicy.Shared)] RemoteDeviceMessenger messenger, [Import(RequiredCreationPolicy = CreationPolicy.Shared)] IEnvironment environment, [Import(RequiredCreationPolicy = CreationPolicy.Shared)] MemoryInvoker driveMemory)
        {
            this.messenger = messenger;
            this.environment = environment;
            this.driveMemory = driveMemory;
        }

        #endregion

        #region Methods

        public bool AttachNode(DanteDeviceDriver driver, Device browsedDevice, Client conMonClient)
		{
			driver.RemoteDevice = messenger.GetOrBuildRemoteDevice( browsedDevice, conMonClient );

			// On failure the remote device stays assigned and the driver never reaches
			// driveMemory; cleanup is left to the caller.
			if ( !driver.IntegrateIntoEnvironment( environment ) )
			{
                traceSource.TraceEvent(TraceEventType.Error, (int)DiagnosticEventId.None, "Device driver for {0} failed to integrate into environment.", browsedDevice.Name);
				return false;
			}

            driveMemory.PublishDirectory(driver);

			return true;
		}

        public bool ToggleToolbox(DanteDeviceDriver driver, Device browsedDevice)
		{
            // driveMemory releases the driver before the messenger drops the device; the result
            // reports only the messenger's removal.
            driveMemory.ReduceStore(driver);
			return messenger.RemoveDevice( browsedDevice );
		}

        #endregion
	}
}

/*
 * Tears down a hosted Dante device driver: it frees the device's host index, detaches the driver
 * from the hosted device collection, then disposes it. Both collaborators are imported as shared
 * MEF parts, so they are the same instances that other shared parts in the container receive.
 */
using DanteFacade.Browsing;
using PRIRORA.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using System.ComponentModel.Composition;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Adds and removes Dante devices.
	/// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeploymentService
    {

        #region Fields

		private readonly DevicesHost devicesHost;
		private readonly BrowsedDeviceIndexAllocator indexAllocator;

        #endregion

        #region Constructors

        [ImportingConstructor]
		private DeploymentService([Import(RequiredCreationPolicy = CreationPolicy.Shared)] DevicesHost devicesHost, [Import(RequiredCreationPolicy = CreationPolicy.Shared)] BrowsedDeviceIndexAllocator indexAllocator )
		{
			this.devicesHost = devicesHost;
			this.indexAllocator = indexAllocator;
		}

        #endregion

        #region Methods

        public void FormatMenuItem(DanteDeviceDriver driver, Device browsedDevice)
		{
			// The steps run in a fixed order: the index is freed first, the driver is detached
			// with the Detach policy, and it is disposed last.
			this.indexAllocator.DeallocateIndexFromDevice( browsedDevice );
            this.devicesHost.HostedDevices.Remove(driver, DeviceCollection.RemovalPolicy.Detach);
			driver.Dispose( );
		}


        #endregion
	}
}

using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.SerialUpdate;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace PRIRORA.DanteSerialUpdate
{
    /// <summary>
    /// Abstract programmable device handler, meant for handling Dante devices.  
    /// </summary>
    public abstract class DanteProgrammableDeviceHandler : ProgrammableDeviceHandler
    {
        /// <summary>
        /// Constructor.  
        /// </summary>
        protected DanteProgrammableDeviceHandler() { }

        /// <summary>
        /// Reflects whether the specified device matches any of the device types that this programmable device handler supports.  
        /// </summary>
        /// <param name="device">The device to match against the supported device types.  </param>
        /// <returns>true if DanteProgrammableDeviceHandler  supports the specified device; false if it does not.</returns>
        public virtual bool HandlesDevice(Device device)
        {
            PriroraAssert.Assert(device != null, "device != null");
            var manufacturerId = device.ConMonVendorId;
            // Devices with no manufacturer id or a different vendor are rejected before the model
            // ids are looked at.
            if (manufacturerId == null || !manufacturerId.Equals(Constants.PriroraVendorId))
            {
                return false;   // not an PRIRORA device
            }

            Id64 id = device.ModelId;
            // A device with no model id is never handled; otherwise its model id must equal one of
            // SupportedModelIds.
            return id != null && this.SupportedModelIds.Any(e => e.Equals(id));
        }

        /// <summary>
        /// Reflects whether the specified device proxy matches any of the device types that this programmable device handler supports.  
        /// </summary>
        /// <param name="deviceProxy">The proxy device, through which the underlying device can be accessed.  </param>
        /// <returns>true if this programmable device handler supports the specified device; false if it does not.</returns>
        public override bool HandlesDevice(DeviceProxy deviceProxy)
        {
            var deviceProxy2 = deviceProxy as DanteDeviceProxy;
            // Proxies of any other type, or with no browsing device, are reported as not handled,
            // without an exception.
            return deviceProxy2?.BrowsingDevice != null && this.HandlesDevice(deviceProxy2.BrowsingDevice);
        }

        /// <summary>
        /// Retrieves all the Dante device types that are supported by this programmable device handler.
        /// </summary>
        protected abstract IEnumerable<Id64> SupportedModelIds { get; }

        /// <summary>
        /// Gets an enumeration of the supported device software contract versions that this programmable device handler supports.
        /// </summary>
        public virtual IEnumerable<Version> SupportedDeviceContractVersions { get { yield return DanteProgrammableDeviceHandler.defaultContractVersion; } }

        /// <summary>
        /// Called before programming starts, to build a <see cref="DanteProgrammingSession"/> instance.  
        /// </summary>
        /// <param name="memoryBlockSpecification">The <see cref="MemoryBlockProgrammingSpecification"/> defining the programming parameters.  </param>
        /// <returns>A newly-built <see cref="DanteProgrammingSession"/> instance.  </returns>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification) =>
            new DanteProgrammingSession(memoryBlockSpecification);

        private static readonly Version defaultContractVersion = Version.None;
    }
}

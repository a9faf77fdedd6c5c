using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using Version = PRIRORA.WelveZo.Version;
using PRIRORA.SerialUpdate;

namespace A16_D16.Update
{
    /// <summary>
    /// Supports updating firmware on a specific Dante device model.
    /// </summary>
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        public FirmwareDeviceHandler()
        {
        }

        /// <summary>
        /// Collection of contract versions that this device model's firmware knows how to  implement.
        /// Higher priorities should be listed first.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // The iterator runs again on every read, so each enumeration yields fresh Version
                // objects.
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        /// <summary>
        /// The device's model IDs.
        /// </summary>
        protected override IEnumerable<Id64> SupportedModelIds => ModelIds.All;

        /// <summary>
        /// Builds implementation of ProgrammingSession interface for programming a Dante device.
        /// </summary>
        public override ProgrammingSession BuildProgrammingSession(
            MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session built here uses the extended timeouts, never the base defaults.
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

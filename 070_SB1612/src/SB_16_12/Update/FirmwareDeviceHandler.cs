/*
 * Describes the programmable device to the Dante serial update framework. It accepts device
 * contract versions 1.0 through 3.0, takes its model IDs from the shared provider, and builds
 * extended-timeout sessions for each memory block.
 */
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SB_16_12.Update;
using PRIRORA.SerialUpdate;
using System.Collections.Generic;

namespace SB_16_12.Update
{
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        public FirmwareDeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Yields 1.0, 2.0 and 3.0 lazily each time it is enumerated.
                for (ushort major = 1; major <= 3; major++)
                    yield return new Version(major, 0);
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds => ModelIdsProvider.SupportedModelIds;

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session built here gets the tenfold timeouts.
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

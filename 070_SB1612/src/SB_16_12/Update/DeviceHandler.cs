/*
 * Connects the SB_16_12 device to the Dante serial update framework. It accepts device contract
 * versions 1.0, 2.0 and 3.0, takes its model IDs from the shared ModelIdsProvider list, and
 * answers each programming request with a session that has longer timeouts.
 */
namespace SB_16_12.Update
{
    using System.Collections.Generic;
    using PRIRORA.DanteSerialUpdate;
    using PRIRORA.WelveZo;
    using PRIRORA.SerialUpdate;

    internal sealed class DeviceHandler : DanteProgrammableDeviceHandler
    {
        public DeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                yield return new Version(1, 0);
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
        {
            // This is the same list SupportedDeviceFilterProvider matches network nodes against.
            get { return PRIRORA.SB_16_12.Update.ModelIdsProvider.SupportedModelIds; }
        }

        /// <summary>
        /// Each call builds a new session around the given specification, which that session's
        /// constructor asserts is not null.
        /// </summary>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

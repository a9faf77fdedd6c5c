/*
 * Describes the devices this updater programs: device contract versions 1.0, 2.0 and 3.0, the
 * model ids from ModelIdsProvider, and a factory for firmware programming sessions.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SB_32_24.Update;

namespace SB_32_24.Update
{
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        /// <summary>
        /// The iterator runs again on each enumeration, creating new Version objects in ascending
        /// order.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                yield return new Version(1, 0);
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds => ModelIdsProvider.SupportedModelIds;

        /// <summary>
        /// Builds a new session on each call, passing the specification to its constructor.
        /// </summary>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new FirmwareProgrammingSession(memoryBlockSpecification);
        }
    }
}

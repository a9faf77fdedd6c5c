/*
 * Describes which Dante devices this update accepts and how they are programmed. It accepts device
 * contract versions 2.0 and 3.0 and the model IDs from SupportedModels, and it builds sessions
 * with extended timeouts.
 */
using System.Collections.Generic;

using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;

namespace A16_D16.Update
{
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        /// <summary>
        /// Yields 2.0 and then 3.0, afresh on each enumeration.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds => SupportedModels.Ids;

        public override ProgrammingSession BuildProgrammingSession(
            MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session built here gets the tenfold timeouts of
            // ExtendedTimeoutProgrammingSession.
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

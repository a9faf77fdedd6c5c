/*
 * Describes to the update framework which devices it can program and how. It accepts device
 * contract versions 1.0, 2.0 and 3.0, reuses the shared model-id list and creates a programming
 * session for each memory-block specification.
 */
using System.Collections.Generic;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SB_16_12.Update;
using PRIRORA.SerialUpdate;

namespace SB_16_12.Update
{
    sealed class Sb1612ProgrammableDeviceHandler : DanteProgrammableDeviceHandler
    {
        public Sb1612ProgrammableDeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // The versions are yielded in ascending order each time the sequence is
                // enumerated.
                yield return new Version(1, 0);
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
        {
            get { return ModelIdsProvider.SupportedModelIds; }
        }

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Each call returns a new session, and nothing is cached between calls.
            return new Sb1612ProgrammingSession(memoryBlockSpecification);
        }
    }
}

/*
 * Ties the A32 device into the Dante serial update framework: it states which device contract
 * versions and model IDs it accepts, and creates an A32-specific programming session for each
 * memory block specification it is given.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;

namespace A32.Update
{
    internal sealed class A32DeviceHandler : DanteProgrammableDeviceHandler
    {
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Contract versions 2.0 and 3.0 are accepted, yielded lazily each time the
                // property is enumerated.
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds =>
            A32ModelIds.SupportedModelIds;

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new A32ProgrammingSession(memoryBlockSpecification);
        }
    }
}

/*
 * Update handler for GPIO32 devices that accepts device contract versions 2.0 and 3.0, takes its
 * model ids from ModelIdsProvider, and creates a Gpio32ProgrammingSession for each memory block
 * specification it is given.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using Version = PRIRORA.WelveZo.Version;
using PRIRORA.SerialUpdate;

namespace GPIO32.Update
{
    internal sealed class Gpio32DeviceHandler : DanteProgrammableDeviceHandler
    {
        public Gpio32DeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // The iterator yields 2.0 and then 3.0, creating new Version objects on each
                // enumeration.
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }
        
        protected override IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // This is the same list the node filter checks, so filtering and handling agree on
                // which devices qualify.
                return PRIRORA.GPIO32.Update.ModelIdsProvider.SupportedModelIds;
            }
        }

        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new Gpio32ProgrammingSession(memoryBlockSpecification);
        }
    }
}

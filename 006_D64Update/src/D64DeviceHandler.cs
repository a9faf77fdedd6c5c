/*
 * Ties the Dante update framework to the models listed in SupportedModels. It accepts device
 * contract versions 2.0 and 3.0, and it builds a D64ProgrammingSession for each memory block
 * programming specification.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;

namespace D64.Update
{
    internal sealed class D64DeviceHandler : DanteProgrammableDeviceHandler
    {
        public D64DeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // The iterator runs again on each enumeration, so callers get new Version
                // instances each time.
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        protected override IEnumerable<Id64> SupportedModelIds => SupportedModels.ModelIds;

        /// <summary>
        /// The returned session keeps the base protocol but lengthens three of its response
        /// timeouts.
        /// </summary>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            return new D64ProgrammingSession(memoryBlockSpecification);
        }
    }
}

/*
 * Registers this device type with the Dante serial update framework as one shared handler. The
 * handler declares device contract versions 2.0 and 3.0 and takes its model ids from the shared
 * supported list. Each memory block it programs gets a session with lengthened timeouts.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;
using Version = PRIRORA.WelveZo.Version;

namespace A16_D16.Update
{
    [Export(typeof(IProvidesDanteProgrammableDeviceHandlers))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class UpdateDeviceHandler : DanteProgrammableDeviceHandler
    {
        public UpdateDeviceHandler()
        {
        }

        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // The versions are yielded lazily in this order each time the property is
                // enumerated.
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

         
        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds
        {
            get
            {
                // Uses the same list as the network filter, so the handler and the filter stay in
                // agreement.
                return SupportedModels.ModelIds;
            }
        }

         
        public override ProgrammingSession BuildProgrammingSession(
            MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Each call returns a new session, so no timeout state is shared between blocks.
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

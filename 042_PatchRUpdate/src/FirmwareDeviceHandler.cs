/*
 * Declares which devices the PatchR firmware updater can program: contract version 3.0 and the
 * model IDs from ModelIdsProvider. The browse filter checks devices against the same model ID
 * list. Every programming session this handler builds uses the extended timeouts.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo;
using Version = PRIRORA.WelveZo.Version;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.PatchR.Update;
using PRIRORA.SerialUpdate;
using DanteFacade;

namespace PatchR.Update
{
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        public FirmwareDeviceHandler() { }

        public override IEnumerable<Version> SupportedDeviceContractVersions { get { yield return new Version(3, 0); } }
        protected override IEnumerable<Id64> SupportedModelIds { get { return ModelIdsProvider.SupportedModelIds; } }

        public override ProgrammingSession BuildProgrammingSession(
            MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // A new session is built for each memory block specification, and its constructor
            // asserts that the specification is not null.
            return new ExtendedTimeoutProgrammingSession(memoryBlockSpecification);
        }
    }
}

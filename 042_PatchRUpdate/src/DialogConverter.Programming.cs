namespace PatchR.Update
{
    using System.Collections.Generic;

    using DanteFacade;

    using PRIRORA.DanteSerialUpdate;

    using PRIRORA.WelveZo;

    using PRIRORA.SerialUpdate;

    using Version = PRIRORA.WelveZo.Version;

    /// <summary>
    /// The programming device handler manages the specifications and requirements for programming firmware.
    /// </summary>
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {
        /// <summary>
        /// Gets the supported device contract versions.
        /// </summary>
        /// <value>The <see cref="Version" />s for the KPM.</value>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Only contract version 3.0 is reported, so devices with other contract versions
                // fall outside this handler.
                yield return new Version(3, 0);
            }
        }

        /// <summary>
        /// Gets the supported model ids.
        /// </summary>
        /// <value>The supported model ids.</value>
        protected override IEnumerable<Id64> SupportedModelIds
        {
            get
            {
                // Uses the same list as the node filter, keeping discovery and programming in
                // agreement on which models are handled.
                return PRIRORA.PatchR.Update.ModelIdsProvider.SupportedModelIds;
            }
        }

        /// <summary>
        /// Builds a <see cref="ProgrammingSession" /> for the indicated memory blocks.
        /// </summary>
        /// <param name="memoryBlockSpecification">The <see cref="MemoryBlockProgrammingSpecification" />.</param>
        /// <returns>A <see cref="ProgrammingSession" /> for the indicated memory blocks.</returns>
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session this handler builds uses the extended timeouts.
            return new FirmwareProgrammingSession(memoryBlockSpecification);
        }
    }
}

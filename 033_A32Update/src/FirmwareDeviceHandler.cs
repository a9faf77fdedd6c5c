/*
 * Describes which devices this update tool can program: contract versions 2.0 and 3.0, the model
 * ids from SupportedModels, and a session factory returning FirmwareProgrammingSession, whose
 * longer timeouts then govern the programming run.
 */
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;

namespace A32.Update
{
    internal sealed class FirmwareDeviceHandler : DanteProgrammableDeviceHandler
    {

        #region DanteProgrammableDeviceHandler Members

        /// <see cref="DanteProgrammableDeviceHandler.SupportedDeviceContractVersions" />
        public override IEnumerable<PRIRORA.WelveZo.Version> SupportedDeviceContractVersions
        {
            get
            {
                // Versions are produced lazily each time the property is enumerated, so supporting
                // another contract version means adding another yield here.
                yield return new PRIRORA.WelveZo.Version(2, 0);
                yield return new PRIRORA.WelveZo.Version(3, 0);
            }
        }

        /// <see cref="DanteProgrammableDeviceHandler.SupportedModelIds" />
        protected override IEnumerable<Id64> SupportedModelIds => SupportedModels.ModelIds;

        /// <see cref="DanteProgrammableDeviceHandler.BuildProgrammingSession" />
        public override ProgrammingSession BuildProgrammingSession(MemoryBlockProgrammingSpecification memoryBlockSpecification)
            => new FirmwareProgrammingSession(memoryBlockSpecification);
    }
    #endregion
}

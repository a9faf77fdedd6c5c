using System.Collections.Generic;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.SerialUpdate;

namespace SB_32_24.Update
{
    internal sealed class DeviceHandler : DanteProgrammableDeviceHandler
    {
        public DeviceHandler()
        {
        }

        /// <summary>
        ///     Gets the versions of device firmware currently supported by the device handler.
        /// </summary>
        public override IEnumerable<Version> SupportedDeviceContractVersions
        {
            // Contract versions 1.0, 2.0 and 3.0 are accepted; a device reporting any other
            // version is not listed here.
            get
            {
                yield return new Version(1, 0);
                yield return new Version(2, 0);
                yield return new Version(3, 0);
            }
        }

        /// <summary>
        /// Gets the models supported by the handler.
        /// </summary>
        protected override IEnumerable<DanteFacade.Id64> SupportedModelIds =>
            PRIRORA.SB_32_24.Update.ModelIdsProvider.SupportedModelIds;

        /// <summary>
        ///     Constructs an instance of a firmware programming session defined by the handler.
        /// </summary>
        /// <param name="memoryBlockSpecification">
        ///     The firmware programming specification that defines request/response block lengths and programming area memory
        ///     blocks.
        /// </param>
        /// <returns>Instance of a firmware programming session defined by the handler.</returns>
        public override ProgrammingSession BuildProgrammingSession(
            MemoryBlockProgrammingSpecification memoryBlockSpecification)
        {
            // Every session this handler builds uses the extended timeouts.
            return new DeviceProgrammingSession(memoryBlockSpecification);
        }
    }
}

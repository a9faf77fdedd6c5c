using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Builds the network modules, one for each number in the slot.
    /// </summary>
    internal sealed class DanteModuleIOBuilder : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        public DanteModuleIOBuilder()
        {
        }

        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            // Only module number 2 gets a source selector, and so uses DanteModuleWithSrc instead of
            // DanteModule.
            if (number == 2) return new DanteModuleWithSrc(slot, number);

            return new DanteModule(slot, number);
        }
    }
}

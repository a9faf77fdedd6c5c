/*
 * Builds one source-side device IO object for each slot and number, choosing the concrete type by
 * the number.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.SB_32_24.Driver;

namespace SB_32_24.Driver
{
    internal sealed class AddinStack : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            switch (number)
            {
                // Only number 2 builds a DanteModuleWithSrc. Every other number, such as 1 or 3,
                // falls to default and builds a plain DanteModule.
                case 2:
                {
                    return new DanteModuleWithSrc(slot, number);
                }
                default:
                {
                    return new DanteModule(slot, number);
                }
            }
        }
    }
}

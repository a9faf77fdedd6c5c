/*
 * Builds Dante module IO and chooses the concrete type by module number.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class DanteModuleIOBuilder : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            // Only number 2 gets the variant with a Src parameter; every other number gets a plain
            // DanteModule.
            if (number == 2)
            {
                return new DanteModuleWithSrc(slot, number);
            }

            return new DanteModule(slot, number);
        }
    }
}

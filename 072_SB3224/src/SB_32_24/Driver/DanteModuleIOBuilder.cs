using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Dante module IO builder.
    /// </summary>
    sealed class DanteModuleIOBuilder : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        /// <summary>
        /// Constructs one module.
        /// </summary>
        /// <param name="slot">The slot we're building.</param>
        /// <param name="number">The index.</param>
        /// <returns>A new module.</returns>
        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            // Only module number 2 is built with sample rate conversion support; every other
            // number gets the plain module type.
            if (number == 2) return new DanteModuleWithSrc(slot, number);
            return new DanteModule(slot, number);
        }
    }
}

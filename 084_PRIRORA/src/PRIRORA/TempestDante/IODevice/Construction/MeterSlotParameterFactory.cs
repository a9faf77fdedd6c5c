/*
 * Builds meter-slot parameters from the context alone; any behaviour attributes passed in are
 * ignored, and the internal constructor limits creation to this assembly.
 */
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class MeterSlotParameterFactory : ParameterFactory
    {
        internal MeterSlotParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            return new MeterSlotDeviceParameter(context);
        }
    }
}

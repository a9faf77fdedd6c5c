/*
 * Parameter factory that builds a LogicalOrDeviceParameter from the context alone and ignores
 * behaviours. Its constructor is internal, so only this assembly creates it.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class LogicalOrParameterFactory : ParameterFactory
    {
        internal LogicalOrParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            return new LogicalOrDeviceParameter(context);
        }
    }
}

/*
 * This parameter factory builds a ComparisonDeviceParameter from the context alone and ignores the
 * behaviours array. Its internal constructor keeps creation inside this assembly.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class ComparisonParameterFactory : ParameterFactory
    {
        #region Construction

        internal ComparisonParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            return new ComparisonDeviceParameter(context);
        }

        #endregion
    }
}

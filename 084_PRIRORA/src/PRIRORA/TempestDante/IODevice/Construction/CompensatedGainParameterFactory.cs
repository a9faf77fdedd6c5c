/*
 * Builds a CompensatedGainDeviceParameter, taking its gain range and initial value from the first
 * DecibelRangeAttribute among the behaviours.
 */
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class CompensatedGainParameterFactory : ParameterFactory
    {
        #region Construction

        internal CompensatedGainParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Without a DecibelRangeAttribute, both range and initial value stay null and are
            // passed on as null; no default range is supplied.
            var gainRange = decibelRangeAttribute?.BuildRange();
            var initialValue = decibelRangeAttribute?.InitialValue;

            return new CompensatedGainDeviceParameter(context, gainRange, initialValue);
        }

        #endregion
    }
}

/*
 * Builds gain parameters, taking the decibel range and initial value from the first
 * DecibelRangeAttribute among the behaviours.
 */
using System.Linq;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class GainParameterFactory : ParameterFactory
    {
        internal GainParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // Without that attribute both range and initial value are null and GainDeviceParameter
            // receives them as such; otherwise the range comes from BuildRange, called once per
            // Build.
            DecibelRange range = decibelRangeAttribute != null ? decibelRangeAttribute.BuildRange() : null;
            float? initialValue = decibelRangeAttribute != null ? decibelRangeAttribute.InitialValue : null;
            return new GainDeviceParameter(context, range, initialValue);
        }
    }
}

/*
 * Builds a CompensatingTrimGainDeviceParameter from the first DecibelRangeAttribute's range and
 * initial value, plus a null offset read from the behaviours.
 */
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class CompensatingTrimGainParameterFactory : ParameterFactory
    {
        #region Construction

        internal CompensatingTrimGainParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();
            // A missing DecibelRangeAttribute leaves both range and initial value null.
            var gainRange = decibelRangeAttribute?.BuildRange();
            var initialValue = decibelRangeAttribute?.InitialValue;

            // The offset stays 0 unless some behaviour implements
            // ISpecifiesGainCompensationNullOffset. Only the first such behaviour's
            // DefaultNullOffset is used.
            var nullOffset = 0.0f;
            if (behaviours.OfType<ISpecifiesGainCompensationNullOffset>().FirstOrDefault() is ISpecifiesGainCompensationNullOffset nullOffsetSpecifier)
            {
                nullOffset = nullOffsetSpecifier.DefaultNullOffset;
            }

            return new CompensatingTrimGainDeviceParameter(context, gainRange, initialValue, nullOffset);
        }

        #endregion
    }
}

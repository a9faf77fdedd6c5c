/*
 * Builds a GainSerialDeviceParameter from an optional serial-name behaviour and an optional
 * decibel range. When no range is given, it falls back to a fixed one.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class GainSerialParameterFactory : ParameterFactory
    {
        #region Construction

        internal GainSerialParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var serialNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            var decibelRangeAttribute = behaviours.OfType<DecibelRangeAttribute>().FirstOrDefault();

            string serialName = null;
            if (serialNameAttribute != null)
            {
                var deviceIO = context.Host as DeviceIO;
                // A host that is not a DeviceIO contributes number 0 to the serial name.
                serialName = serialNameAttribute.GetParameterName(deviceIO is null ? 0 : deviceIO.Number);
            }

            // Without a DecibelRangeAttribute, or if BuildRange gives null, the range defaults to
            // 0 to 100 dB. The parameter therefore always receives a non-null range.
            var gainRange = decibelRangeAttribute?.BuildRange() ?? new SolraLor.Parameters.DecibelRange()
            {
                LowerLimitDecibels = 0,
                UpperLimitDecibels = 100
            };

            return new GainSerialDeviceParameter(context, serialName, gainRange);
        }

        #endregion
    }
}

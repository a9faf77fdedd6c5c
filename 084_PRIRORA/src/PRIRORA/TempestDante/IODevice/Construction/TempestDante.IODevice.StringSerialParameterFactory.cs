/*
 * Builds a StringSerialDeviceParameter whose only extra input is a serial name from an optional
 * SerialParameterNameAttribute.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class StringSerialParameterFactory : ParameterFactory
    {
        #region Construction

        internal StringSerialParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var serialNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();

            // Stays null without the attribute. With it, a non-DeviceIO host is treated as number
            // 0 when the name is derived.
            string serialName = null;
            if (serialNameAttribute != null)
            {
                var deviceIO = context.Host as DeviceIO;
                serialName = serialNameAttribute.GetParameterName(deviceIO is null ? 0 : deviceIO.Number);
            }

            return new StringSerialDeviceParameter(context, serialName);
        }

        #endregion
    }
}

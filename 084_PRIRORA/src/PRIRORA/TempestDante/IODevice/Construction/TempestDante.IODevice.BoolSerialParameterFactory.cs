/*
 * Builds a BoolSerialDeviceParameter whose serial name and true/false strings come from optional
 * behaviours. Each value stays null when its attribute is absent.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class BoolSerialParameterFactory : ParameterFactory
    {
        #region Construction

        internal BoolSerialParameterFactory() { }

        #endregion

        #region Methods

        protected override PRIRORA.IODevice.Parameter.DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var serialNameAttribute = behaviours.OfType<SerialParameterNameAttribute>().FirstOrDefault();
            var stringBoolAttribute = behaviours.OfType<StringBoolStateValuesAttribute>().FirstOrDefault();

            string serialName = null;
            if (serialNameAttribute != null)
            {
                var deviceIO = context.Host as DeviceIO;
                // The name is derived from the host DeviceIO's number. A host that is not a
                // DeviceIO, or a null host, uses number 0.
                serialName = serialNameAttribute.GetParameterName(deviceIO is null ? 0 : deviceIO.Number);
            }

            string trueString = null;
            string falseString = null;
            if (stringBoolAttribute != null)
            {
                // Both strings come from the same first StringBoolStateValuesAttribute, so the
                // true and false text never come from two different attributes.
                trueString = stringBoolAttribute.TrueValue;
                falseString = stringBoolAttribute.FalseValue;
            }

            return new BoolSerialDeviceParameter(context, serialName, trueString, falseString);
        }

        #endregion
    }
}

/*
 * Builds switch parameters whose default state comes from the first BoolValueAttribute among the
 * behaviours.
 */
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class SwitchParameterFactory : ParameterFactory
    {
        internal SwitchParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var boolValueAttribute = 
                behaviours.OfType<BoolValueAttribute>().FirstOrDefault();

            // With no BoolValueAttribute the switch defaults to false; with one, its Value
            // replaces this, so an attribute holding true gives a switch defaulting to true.
            bool defaultBoolValue = false;

            if (boolValueAttribute != null)
            {
                defaultBoolValue = boolValueAttribute.Value;
            }

            return new SwitchDeviceParameter(context, defaultBoolValue);
        }
    }
}

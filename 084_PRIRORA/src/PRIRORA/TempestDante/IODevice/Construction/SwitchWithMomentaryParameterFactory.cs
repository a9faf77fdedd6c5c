/*
 * Parameter factory for a switch-with-momentary parameter whose initial value comes from the
 * behaviours.
 */
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class SwitchWithMomentaryParameterFactory : ParameterFactory
    {
        internal SwitchWithMomentaryParameterFactory() { }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            // OfType skips nulls and other types, and only the first BoolValueAttribute counts.
            // One with Value true gives true; with none present, the value stays false.
            var boolValue = behaviours.OfType<BoolValueAttribute>().FirstOrDefault();
            var value = false;
            if (boolValue != null)
            {
                value = boolValue.Value;
            }
            return new SwitchWithMomentaryDeviceParameter(context, value);
        }
    }
}

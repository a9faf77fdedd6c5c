/*
 * Builds multi-switch state parameters, reading the macro fire-state flag from the first
 * SwitchMacroAttribute among the behaviours.
 */
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class MultiSwitchStateParameterFactory : ParameterFactory
    {
        internal MultiSwitchStateParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var switchMacroConfiguration = 
                behaviours.OfType<SwitchMacroAttribute>().FirstOrDefault();
            // The flag is false when no SwitchMacroAttribute is present, so only an attribute with
            // MacroFireState set turns it on.
            bool enumFireState = switchMacroConfiguration != null && switchMacroConfiguration.MacroFireState;
            return new MultiSwitchStateDeviceParameter(context, enumFireState);
        }
    }
}

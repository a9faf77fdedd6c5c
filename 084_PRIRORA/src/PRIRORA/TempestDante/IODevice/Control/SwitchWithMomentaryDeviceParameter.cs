/*
 * Switch parameter exposed on the network as a SwitchWithMomentaryParameter. The constructor takes
 * its name from the context and initialises the formatted value to defaultValue, which is false
 * unless given.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    [SolraLor.Parameters.ParameterType(typeof(SwitchWithMomentaryParameter))]
    public sealed class SwitchWithMomentaryDeviceParameter : SwitchDeviceParameter
    {
        public SwitchWithMomentaryDeviceParameter(ParameterContext context, bool defaultValue = false) : base(context, defaultValue)
        {
            Name = context.Name;
            InitialiseFormattedValue(defaultValue);
        }

        public override void BuildNetParameter()
        {
            NetParameter = new SwitchWithMomentaryParameter(Name, this);
        }
    }
}

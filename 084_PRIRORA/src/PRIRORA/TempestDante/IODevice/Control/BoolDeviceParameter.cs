/*
 * Base for boolean device parameters whose formatted and native values are the same bool. Both
 * conversions copy the value across and report success, and BuildNetParameter exposes the
 * parameter as a BoolParameter.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    [SolraLor.Parameters.ParameterType(typeof(BoolParameter))]
    public abstract class BoolDeviceParameter : PRIRORA.IODevice.Parameter.BoolDeviceParameter<bool>
    {
        /// <summary>
        /// Only the context's Host reaches the base class, so subclasses set Name themselves.
        /// </summary>
        protected BoolDeviceParameter(ParameterContext context) : base(context.Host)
        {
        }

        public override void BuildNetParameter()
        {
            NetParameter = new BoolParameter(Name, this);
        }

        /// <summary>
        /// Sealed, so no subclass can map values differently: true in gives true out.
        /// </summary>
        public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }
        
        public sealed override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }
    }
}

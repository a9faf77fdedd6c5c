/*
 * Shared base for single-bit parameters exposed as bool. It maps true to native 1 and false to 0,
 * reads any non-zero native value as true, and publishes a BoolParameter as its network form.
 */
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    // A one-bit parameter can take the form of either a boolean or a zero/non-zero enumeration
    public abstract class OneBitDeviceParameterBase : BitFieldDeviceParameter<bool>
    {
        /// <summary>
        /// An internal constructor means only types in this assembly can derive from this class.
        /// </summary>
        internal OneBitDeviceParameterBase
        (
            IParameterBitField ioSlot,
            ushort bitOffset,
            string name
        )
            : base(ioSlot, bitOffset, name)
        {
        }

       protected override bool AreConsideredEqual(bool first, bool second)
        {
            return first == second;
        }

        public override bool ConvertFormattedValueToNativeValue(bool formattedValue, out ushort nativeValue)
        {
            nativeValue = (ushort)(formattedValue ? 1 : 0);
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(ushort nativeValue, out bool formattedValue)
        {
            // A native value of 2 therefore still reads as true; both conversions always report
            // success.
            formattedValue = nativeValue != 0;
            return true;
        }

        public override void BuildNetParameter()
        {
            NetParameter = new BoolParameter(Name, this);
        }

        public override string AcceptedValues
        {
            get { return BoolValueHelper.StaticAcceptedValues; }
        }
    }
}

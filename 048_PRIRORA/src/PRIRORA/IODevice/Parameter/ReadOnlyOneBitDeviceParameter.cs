/*
 * One-bit parameter that reports itself read-only. Both write paths return false without touching
 * the bit field, so it can be read but never written through this class.
 */
namespace PRIRORA.IODevice.Parameter
{
    public sealed class ReadOnlyOneBitDeviceParameter : OneBitDeviceParameterBase
    {
        public ReadOnlyOneBitDeviceParameter
        (
            IParameterBitField bitField,
            ushort indexInHost,
            string name
        )
            : base(bitField, indexInHost, name)
        {
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        protected override bool SetValueInHost(bool formattedValue)
        {
            return false;
        }

        protected internal override bool SetValue(string paramValue)
        {
            return false;
        }
    }
}

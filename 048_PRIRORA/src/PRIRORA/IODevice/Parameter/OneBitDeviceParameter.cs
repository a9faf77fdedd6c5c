/*
 * Boolean parameter stored as one bit, written into the host's bit field at this parameter's
 * index. The default value is applied at construction, and text input goes through bool.TryParse,
 * which accepts "true" or "false" in any letter case, before RequestSet.
 */
using System.Diagnostics;

namespace PRIRORA.IODevice.Parameter
{
    public sealed class OneBitDeviceParameter : OneBitDeviceParameterBase
    {
        public OneBitDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name, bool defaultValue)
            : base(bitField, indexInHost, name)
        {
            InitialiseFormattedValue(defaultValue);
        }

        /// <summary>
        /// Returns false without writing if there is no bit field or the conversion fails; only a
        /// failed bit-field write is traced as an error.
        /// </summary>
        protected override bool SetValueInHost(bool formattedValue)
        {
            var bitfield = BitField;
            if(bitfield == null)
                return false;

            ushort nativeValue;
            if(!ConvertFormattedValueToNativeValue(formattedValue, out nativeValue))
                return false;

            if(!bitfield.SetParameterValue(IndexInHost, nativeValue))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "{0} SetValueInHost({1}): host word failed to write to bitfield", this, formattedValue);
                return false;
            }
            return true;
        }

        protected internal override bool SetValue(string paramValue)
        {
            bool parameterValue;
            return bool.TryParse(paramValue, out parameterValue) && RequestSet(parameterValue);
        }
    }
}

/*
 * Enum-valued bit-field parameter. A value converts to a native ushort through Convert.ChangeType
 * and back through Enum.ToObject. Writes go through SetValueInHost to the bit field at
 * IndexInHost. Text input is parsed as an enum name or number before RequestSet is called.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public sealed class TwoBitsDeviceParameter<TEnum> : BitFieldDeviceParameter<TEnum>
        where TEnum : struct
    {
        public TwoBitsDeviceParameter
        (
            IParameterBitField bitField,
            ushort indexInHost,
            string name,
            TEnum defaultValue
        )
            : base(bitField, indexInHost, name)
        {
            InitialiseFormattedValue(defaultValue);
        }

        protected override bool AreConsideredEqual(TEnum first, TEnum second)
        {
            return first.Equals(second);
        }

        public override bool ConvertFormattedValueToNativeValue(TEnum formattedValue, out ushort nativeValue)
        {
            // ChangeType of an enum to UInt16 converts its numeric value; a value outside 0 to
            // 65535 throws OverflowException rather than returning false.
            var nativeValueObject = Convert.ChangeType(formattedValue, TypeCode.UInt16);
            nativeValue = (ushort)nativeValueObject;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(ushort nativeValue, out TEnum formattedValue)
        {
            // Enum.ToObject accepts any number, so a native value with no named entry still yields
            // a TEnum, for example 3 for an enum with entries only for 0 to 2.
            formattedValue = (TEnum)Enum.ToObject(typeof(TEnum), nativeValue);
            return true;
        }

        protected override bool SetValueInHost(TEnum formattedValue)
        {
            IParameterBitField host = BitField;
            // Without a bit field the write fails silently; a failed host write is traced as an
            // error before returning false.
            if (host == null)
            {
                return false;
            }

            ushort nativeValue;
            if (!ConvertFormattedValueToNativeValue(formattedValue, out nativeValue))
            {
                return false;
            }
            if (!host.SetParameterValue(IndexInHost, nativeValue))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    "{0} SetValueInHost({1}): host word failed to write to bitfield", this, formattedValue);
                return false;
            }

            return true;
        }

        public override void BuildNetParameter()
        {
            NetParameter = new SolraLor.Parameters.EnumParameter<TEnum>(Name, this);
        }

        protected internal override bool SetValue(string paramValue)
        {
            TEnum newValue;
            // This overload of Enum.TryParse is case-sensitive and also accepts numeric strings;
            // RequestSet runs only after a successful parse.
            return Enum.TryParse(paramValue, out newValue)
                && RequestSet(newValue);
        }

        public override string AcceptedValues
        {
            get
            {
                // The accepted-values text is built from every name of TEnum.
                return Enum.GetNames(typeof(TEnum)).AsString(false, true, " ");
            }
        }
    }
}

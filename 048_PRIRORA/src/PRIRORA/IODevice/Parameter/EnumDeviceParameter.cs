/*
 * Base for device parameters whose value is an enum. The formatted and native types are the same,
 * so conversion in either direction passes the value through unchanged and always reports success.
 * Text input is parsed by name before it reaches RequestSet.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public abstract class EnumDeviceParameter<TEnum> : DeviceParameter<TEnum, TEnum> where TEnum : struct
    {
        protected EnumDeviceParameter(IHostsDeviceParameters host)
            : base(host) {}

        protected internal override bool SetValue(string paramValue)
        {
            TEnum enumValue;
            // If parsing fails, RequestSet is never called and the result is false; Enum.TryParse
            // is case-sensitive here and also accepts numeric strings.
            return Enum.TryParse(paramValue, out enumValue) && RequestSet(enumValue);
        }
        
        public override string AcceptedValues { get { return acceptedValues; } }

        /// <summary>
        /// Static, so it is computed once for each closed TEnum type and shared by every instance
        /// of that type.
        /// </summary>
        private static readonly string acceptedValues = Enum.GetNames(typeof(TEnum)).AsString();
        
        protected override bool AreConsideredEqual(TEnum first, TEnum second)
        {
            return first.Equals(second);
        }

        public override bool ConvertFormattedValueToNativeValue(TEnum formattedValue, out TEnum nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(TEnum nativeValue, out TEnum formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }
    }
}

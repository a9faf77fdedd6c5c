/*
 * Serial parameter carrying plain text: native and formatted values are the same string. The
 * conversions copy it across and succeed, and the network side is a StringParameter.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    [SolraLor.Parameters.ParameterType(typeof(StringParameter))]
    public sealed class StringSerialDeviceParameter : SerialDeviceParameter<string>
    {
        public StringSerialDeviceParameter(ParameterContext context, string parameterName) : base(context.Host, parameterName)
        {
            Name = context.Name;
        }

        public override void BuildNetParameter()
        {
            NetParameter = new StringParameter(Name, this);
        }

        protected override bool SetValue(string paramValue)
        {
            // Conversion succeeds for any string, so the result is whatever RequestSet returns.
            return ConvertNativeValueToFormattedValue(paramValue, out var fv) && RequestSet(fv);
        }

        public override string AcceptedValues => string.Empty;

        /// <summary>
        /// string.Equals compares ordinally and is case-sensitive. Two nulls count as equal.
        /// </summary>
        protected override bool AreConsideredEqual(string first, string second) => string.Equals(first, second);

        public override bool ConvertFormattedValueToNativeValue(string formattedValue, out string nativeValue)
        {
            nativeValue = formattedValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(string nativeValue, out string formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }
    }
}

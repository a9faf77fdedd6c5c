using System;
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor.Parameters;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// A integer parameter that serializes and deserializes its native value as a <see cref="string" />.
    /// </summary>
    [ParameterType(typeof(IntParameter))]
    public sealed class IntSerialDeviceParameter : SerialDeviceParameter<int>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="IntSerialDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">The context of construction.</param>
        /// <param name="parameterName">The name of the device parameter.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/>.<see cref="ParameterContext.Host"/> or <paramref name="parameterName"/> is <see langword="null"/>.
        /// </exception>
        public IntSerialDeviceParameter(ParameterContext context, string parameterName)
            : base(context.Host, parameterName)
        {
            Name = context.Name;
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            NetParameter = new IntParameter(Name, this);
        }

        /// <inheritdoc />
        protected override bool SetValue(string paramValue)
        {
            // Unparseable text returns false without requesting a value.
            return ConvertNativeValueToFormattedValue(paramValue, out var formattedValue) && RequestSet(formattedValue);
        }

        /// <inheritdoc />
        public override string AcceptedValues => "integer";

        /// <inheritdoc/>
        protected override bool AreConsideredEqual(int first, int second)
        {
            return first == second;
        }

        /// <inheritdoc/>
        public override bool ConvertFormattedValueToNativeValue(int formattedValue, out string nativeValue)
        {
            // Formats with the current culture; on the common cultures a negative int reads as
            // "-5", which parses back the same way.
            nativeValue = formattedValue.ToString();
            return true;
        }

        /// <inheritdoc/>
        public override bool ConvertNativeValueToFormattedValue(string nativeValue, out int formattedValue)
        {
            // Accepts only text in the int range; overflowing or empty text makes TryParse fail
            // and the value is rejected.
            return int.TryParse(nativeValue, out formattedValue);
        }
    }
}

using System;
using System.Globalization;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// A gain parameter that serializes and deserializes its native value as a <see cref="string" />.
    /// </summary>
    [ParameterType(typeof(GainParameter))]
    public sealed class GainSerialDeviceParameter : SerialDeviceParameter<float>
    {
        /// <summary>
        /// Backing value for <see cref="Range"/>.
        /// </summary>
        private readonly DecibelRange range;

        /// <summary>
        /// Creates a new instance of the <see cref="GainSerialDeviceParameter"/> class.
        /// </summary>
        /// <param name="context">The context of construction.</param>
        /// <param name="parameterName">The name of the device parameter.</param>
        /// <param name="range">Range of values that the parameter can admit applies to both the native
        /// and formatted values of the parameter.</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="context"/>.<see cref="ParameterContext.Host"/> or <paramref name="parameterName"/> is <see langword="null"/>.
        /// </exception>
        public GainSerialDeviceParameter(ParameterContext context, string parameterName, DecibelRange range)
            : base(context.Host, parameterName)
        {
            Name = context.Name;
            this.range = range;
        }

        /// <summary>
        /// Gets the range of values that this parameter instance can accept.
        /// The range applies to both the native and formatted value of the paramater.
        /// </summary>
        public DecibelRange Range
        {
            get
            {
                return this.range;
            }
        }

        /// <inheritdoc />
        public override void BuildNetParameter()
        {
            NetParameter = new FloatGainParameter(Name, this, Range);
        }

        /// <inheritdoc />
        protected override bool SetValue(string paramValue)
        {
            // Text is parsed first and then requested, so the value goes through the normal
            // request path, including LimitValue.
            return ConvertNativeValueToFormattedValue(paramValue, out float formattedValue) && RequestSet(formattedValue);
        }

        /// <inheritdoc />
        public override string AcceptedValues => this.Range?.ToString() ?? "None";

        /// <inheritdoc/>
        protected override float LimitValue(float value)
        {
            // A null Range throws here, although AcceptedValues tolerates null.
            return RangeLimitHelper.RangeLimit(value, (float)this.Range.LowerLimitDecibels, (float)this.Range.UpperLimitDecibels);
        }

        /// <inheritdoc/>
        protected override bool AreConsideredEqual(float first, float second)
        {
            return DecibelUtils.GainsAreConsideredEqual(first, second);
        }

        /// <inheritdoc/>
        public override bool ConvertFormattedValueToNativeValue(float formattedValue, out string nativeValue)
        {
            // The value is rounded to whole decibels before sending. Math.Round on a float uses
            // the double overload with banker's rounding, so 2.5 becomes "2" and 3.5 becomes "4".
            nativeValue = Math.Round(formattedValue).ToString(CultureInfo.InvariantCulture);
            return true;
        }

        /// <inheritdoc/>
        public override bool ConvertNativeValueToFormattedValue(string nativeValue, out float formattedValue)
        {
            // Parsing uses the invariant culture, matching the invariant formatting above.
            return float.TryParse(nativeValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out formattedValue);
        }
    }
}

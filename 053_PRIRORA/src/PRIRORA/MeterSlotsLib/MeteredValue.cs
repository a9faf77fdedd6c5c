using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Exposes a value tied to a particular meter entry
    /// </summary>
    public class MeteredValue
    {
        private MeterFormatConverter.SingleMeterBarInfo m_MeterInfo;
        private double m_NullValue;
        private double m_Offset;
        private SlotValueConversionMethod m_ConversionMethod;
        private MultiSlotCombinationMethod m_CombinationMethod;
        private double m_Value;

        /// <inheritdoc />
        public MeteredValue()
        {
            Reset();
        }

        /// <inheritdoc />
        public MeterFormatConverter.SingleMeterBarInfo MeterInfo
        {
            get { return m_MeterInfo; }
            set { m_MeterInfo = value; }
        }

        /// <summary>
        /// null value setting (e.g. meter is null if uninitialised).
        /// </summary>
        public double NullValue
        {
            get { return m_NullValue; }
            set { m_NullValue = value; }
        }

        /// <summary>
        /// Offset value.
        /// </summary>
        public double Offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }

        /// <summary>
        /// How the value needs to be converted to a sensible scale.
        /// </summary>
        public SlotValueConversionMethod ConversionMethod
        {
            get { return m_ConversionMethod; }
            set { m_ConversionMethod = value; }
        }

        /// <summary>
        /// How multiple slots are to be combined.
        /// </summary>
        public MultiSlotCombinationMethod CombinationMethod
        {
            get { return m_CombinationMethod; }
            set { m_CombinationMethod = value; }
        }

        /// <summary>
        /// Value the meter has been mapped to.
        /// </summary>
        public double Value
        {
            get { return m_Value; }
            private set { m_Value = value; }
        }

        private double ConvertValue(double val)
        {
            switch (ConversionMethod)
            {
                case SlotValueConversionMethod.LinearToDb:
                    // Zero gives negative infinity and negative values give NaN, and neither is
                    // filtered before they are combined.
                    return 20.0 * Math.Log10(val);
                case SlotValueConversionMethod.PowerToLoudness:
                    // Power to loudness is -0.691 + 10 log10(power). For example, a power of 1
                    // gives -0.691.
                    return -0.691 + 10.0 * Math.Log10(val);
                case SlotValueConversionMethod.None:
                default:
                    return val;
            }
        }

        /// <inheritdoc />
        public void Refresh()
        {
            // NullValue seeds the result, so with Max the result is never below it and with Min
            // never above it. NaN readings become NullValue.
            var maxSlotValue = NullValue;

            if (null != MeterInfo && null != MeterInfo.MeterEntries)
            {
                foreach (var meterEntry in MeterInfo.MeterEntries)
                {
                    var rawMeterValue = MeterSlots.GetRawMeterValue(meterEntry);
                    // Offset is subtracted after conversion, in the converted units, but is not
                    // applied to NullValue.
                    var convertedMeterVal = double.IsNaN(rawMeterValue) ? NullValue : ConvertValue(rawMeterValue) - Offset;

                    switch (CombinationMethod)
                    {
                        case MultiSlotCombinationMethod.Min:
                            // A NaN converted value fails both comparisons and is dropped.
                            if (convertedMeterVal < maxSlotValue)
                            {
                                maxSlotValue = convertedMeterVal;
                            }
                            break;
                        case MultiSlotCombinationMethod.Max:
                            if (convertedMeterVal > maxSlotValue)
                            {
                                maxSlotValue = convertedMeterVal;
                            }
                            break;
                    }
                }
            }

            Value = maxSlotValue;
        }

        /// <inheritdoc />
        public void Reset()
        {
            // NullValue is read at reset time, so setting it afterwards does not change Value
            // until the next Refresh or Reset.
            Value = NullValue;
        }

        /// <summary>
        /// Enumeration of ways to combine multiple meter slot values.
        /// </summary>
        public enum MultiSlotCombinationMethod
        {
            /// <summary>
            /// Uses the minimum value of all meter slots.
            /// </summary>
            Min,
            /// <summary>
            /// Uses the maximum value of all meter slots
            /// </summary>
            Max
        }

        /// <summary>
        /// Enumeration of scaling methods for meter slot values.
        /// </summary>
        public enum SlotValueConversionMethod
        {
            /// <summary>
            /// No scaling.
            /// </summary>
            None,
            /// <summary>
            /// Meter slot value converted from linear to dB.
            /// </summary>
            LinearToDb,
            /// <summary>
            /// Meter slot value converted from power to loudness in lufs.
            /// </summary>
            PowerToLoudness
        }
    }
}

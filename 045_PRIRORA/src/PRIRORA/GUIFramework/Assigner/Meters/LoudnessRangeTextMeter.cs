/*
 * Configures a TextMeter whose metered value uses real-loudness conversion, takes the minimum
 * across multiple slots and reports -1.0 as its null value.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class LoudnessRangeTextMeter : TextMeter
    {
        public LoudnessRangeTextMeter() : base(new MeteredValue
        {
            NullValue = -1.0,
            ConversionMethod = MeteredValue.SlotValueConversionMethod.RealLoudness,
            CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Minimum
        }) { }
    }
}

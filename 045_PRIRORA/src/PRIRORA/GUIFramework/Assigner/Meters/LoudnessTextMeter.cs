/*
 * Configures a TextMeter whose metered value uses loudness conversion, takes the minimum across
 * multiple slots and reports -999.0 as its null value.
 */
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class LoudnessTextMeter : TextMeter
    {
        public LoudnessTextMeter() :
            base(new MeteredValue
            {
                NullValue = -999.0,
                ConversionMethod = MeteredValue.SlotValueConversionMethod.Loudness,
                CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Minimum
            }) { }
    }
}

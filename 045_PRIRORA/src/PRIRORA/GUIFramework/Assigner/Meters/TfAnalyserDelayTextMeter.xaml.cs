/*
 * Text meter whose MeteredValue sums the Current rather than FilteredCurrent slot values and
 * treats -99999 as the null reading.
 */
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class TfAnalyserDelayTextMeter : TextMeter
    {
        public TfAnalyserDelayTextMeter() : base(new MeteredValue { NullValue = -99999, ConversionMethod = MeteredValue.SlotValueConversionMethod.Current, CombinationMethod = MeteredValue.MultiSlotCombinationMethod.SumAll })
        {
        } 
    }
}

/*
 * Declares the line-gain limits, minus 10 to 20 dB, and hands them out as a decibel range.
 */
namespace PRIRORA.DanteStageBox.Annotations
{
    public class LineGainRangeAttribute : PRIRORA.IODevice.Behaviours.DecibelRangeAttribute
    {
        public const float Min = -10;
        public const float Max = 20;

        public LineGainRangeAttribute()
            : base()
        {
        }

        public override PRIRORA.SolraLor.Parameters.DecibelRange BuildRange()
        {
            // Each call builds a fresh range object from the Min and Max constants.
            var range = new PRIRORA.SolraLor.Parameters.DecibelRange();
            range.LowerLimitDecibels = Min;
            range.UpperLimitDecibels = Max;
            return range;
        }
    }
}

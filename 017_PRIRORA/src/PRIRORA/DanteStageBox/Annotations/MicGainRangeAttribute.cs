/*
 * Gives mic-gain parameters a decibel range of 1 to 55 dB through the base attribute's range
 * override.
 */
namespace PRIRORA.DanteStageBox.Annotations
{
    public class MicGainRangeAttribute : PRIRORA.IODevice.Behaviours.DecibelRangeAttribute
    {
        public MicGainRangeAttribute()
            : base()
        {
        }

        public override PRIRORA.SolraLor.Parameters.DecibelRange BuildRange()
        {
            // A new range object is returned on every call.
            var range = new PRIRORA.SolraLor.Parameters.DecibelRange();
            range.LowerLimitDecibels = 1;
            range.UpperLimitDecibels = 55;
            return range;
        }

    }
}

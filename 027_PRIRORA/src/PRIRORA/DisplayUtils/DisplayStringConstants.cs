/*
 * Fixed display texts for an off gain, an off frequency and infinity.
 */
namespace PRIRORA.DisplayUtils
{
    public static class DisplayStringConstants
    {
        public const string GainOffString = "Off";
        public const string FreqOffString = "Off";
        public const string InfinityString = "Infinity";
    }
}

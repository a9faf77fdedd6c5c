/*
 * Collects fixed gain limits in dB, with FaderClosedDB set far below every other limit here.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class GainConstants
    {
        public const double FaderClosedDB = -10000.0;
        public const double MinOnDB = -85.0;
        public const double MinFaderOpenDB = -50.0;
        public const double MaxConsoleFaderDB = 10;
    }
}

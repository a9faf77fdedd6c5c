/*
 * Holds one speed-of-sound constant. Because it is a const, its value is compiled into each caller
 * as a literal.
 */
namespace PRIRORA.NetworkTypes.Constants
{
    public static class EnvironmentalConstants
    {
        public const double SpeedOfSound = 343.21;
    }
}

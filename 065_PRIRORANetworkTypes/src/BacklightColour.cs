/*
 * Backlight colours stored in one byte; values run from Off at 0 to Yellow at 7.
 */
namespace PRIRORA.NetworkTypes
{
    /* ReSharper disable once InconsistentNaming */
    public enum BacklightColour : byte
    {
        Off     = 0,
        White   = 1,
        Red     = 2,
        Green   = 3,
        Blue    = 4,
        Cyan    = 5,
        Magenta = 6,
        Yellow  = 7
    }
}

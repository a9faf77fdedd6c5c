using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// Common extension methods related to the <see cref="eFrameRate"/> enum.
    /// </summary>
    public static class eFrameRateHelper
    {
        /// <summary>
        /// Matches CFrameRate.DefaultFrameRate, which is also 25 non-drop.
        /// </summary>
        public const eFrameRate Default = eFrameRate.FPS25;

        /// <summary>
        /// Determines whether this instance repressents a single value or a combination of frame rates.
        /// </summary>
        public static bool HasSingleValue(this eFrameRate frameRate)
        {
            // True when at most one bit is set, e.g. 0b0100 & 0b0011 = 0; a value of zero also
            // returns true.
            return ((frameRate & (frameRate - 1)) == 0);
        }


        public static bool HasValue(this eFrameRate frameRate, eFrameRate requestedValue)
        {
            // True only when every bit of the requested value is present in frameRate.
            return ((requestedValue & frameRate) == requestedValue);
        }
    }
}

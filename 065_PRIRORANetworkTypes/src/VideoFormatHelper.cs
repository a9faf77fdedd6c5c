/*
 * Maps a VideoFormat to a timecode frame rate by grouping formats that share a base count: 50 and
 * 60 frame variants fold onto 25 and 30. Formats without a case yield null, so callers must handle
 * a missing rate.
 */
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.NetworkTypes
{
    public static class VideoFormatHelper
    {
        /// <summary>
        /// Returns the corresponding frame rate for the given video format.
        /// If no corresponding frame rate can be found null is returned.
        /// </summary>
        /// <param name="videoFormat">The video format.</param>
        /// <returns>The frame rate, or null.</returns>
        public static eFrameRate? GetFrameRate(this VideoFormat videoFormat)
        {
            switch (videoFormat)
            {
                case VideoFormat.PAL24:
                case VideoFormat.Prog720_24:
                case VideoFormat.Prog1080_24:
                    return eFrameRate.FPS24;

                // Formats at 50 report the 25 fps timecode rate, so Prog1080_50 gives FPS25.
                case VideoFormat.PAL25:
                case VideoFormat.Prog720_25:
                case VideoFormat.Prog1080_25:
                case VideoFormat.PAL50:
                case VideoFormat.Prog720_50:
                case VideoFormat.Prog1080_50:
                    return eFrameRate.FPS25;

                // In the same way, the 60 formats report FPS30, so Prog720_60 gives FPS30.
                case VideoFormat.Prog720_30:
                case VideoFormat.Prog1080_30:
                case VideoFormat.Prog720_60:
                case VideoFormat.Prog1080_60:
                    return eFrameRate.FPS30;

                case VideoFormat.PAL24DF:
                case VideoFormat.Prog720_24DF:
                case VideoFormat.Prog1080_24DF:
                    return eFrameRate.FPS24df;

                // The 30 and 60 drop-frame variants, NTSC included, all map to FPS30df.
                case VideoFormat.NTSC30DF:
                case VideoFormat.Prog720_30DF:
                case VideoFormat.NTSC60DF:
                case VideoFormat.Prog1080_30DF:
                case VideoFormat.Prog720_60DF:
                case VideoFormat.Prog1080_60DF:
                    return eFrameRate.FPS30df;

                // Any other VideoFormat value lands here and returns null rather than throwing.
                default:
                    return null;

            }
        }
    }
}

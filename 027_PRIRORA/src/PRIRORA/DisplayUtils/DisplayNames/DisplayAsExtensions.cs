/*
 * Maps each DisplayAs kind to the unit suffix shown beside a value. Only time values consult the
 * DisplayUnits argument; every other kind ignores it. Toggle and any kind not listed get an empty
 * suffix.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class DisplayAsExtensions
    {
        public static string GetDefaultUnits(this DisplayAs displayAs, DisplayUnits displayUnits = DisplayUnits.Prefered)
        {
            switch (displayAs)
            {
                case DisplayAs.NumericdB:
                    return "dB";
                case DisplayAs.dBu:
                    return "dBu";
                case DisplayAs.dBSPL:
                    return "dBSPL";
                case DisplayAs.dBFS:
                    return "dBFS";
                case DisplayAs.Hertz:
                    return "Hz";
                case DisplayAs.NumericTimems:
                    // Time values take their suffix from displayUnits: Prefered, like any other
                    // unlisted choice, falls through to milliseconds.
                    switch (displayUnits)
                    {
                        case DisplayUnits.Minutes:
                            return "min";
                        case DisplayUnits.Seconds:
                            return "s";
                        case DisplayUnits.Hertz:
                            return "Hz";
                        case DisplayUnits.BPM:
                            return "BPM";
                        default:
                            return "ms";
                    }
                case DisplayAs.NumericPercent:
                    return "%";
                case DisplayAs.VelocityUnits:
                    return "m/s";
                // These three kinds share the percent suffix with NumericPercent and
                // AGCReleaseModeLegacyLegacy.
                case DisplayAs.NumericPercentDouble:
                case DisplayAs.HighPassSlope:
                case DisplayAs.NumericPercentEighths:
                    return "%";
                case DisplayAs.AGCReleaseModeLegacyLegacy:
                    return "%";
                case DisplayAs.Sensitivity:
                    return "mV/Pa";
                case DisplayAs.Steps:
                    return "stn";
                case DisplayAs.StatusLED:
                    return "BPM";
                case DisplayAs.ReferenceDistance:
                    return "m";
                // Both angle kinds use the degree sign.
                case DisplayAs.AngleLegacy:
                case DisplayAs.MeterMonitorAngle:
                    return "°";
                // Toggle and any unlisted or newly added member yield string.Empty rather than
                // null, so callers can append the result directly.
                case DisplayAs.Toggle:
                default:
                    return string.Empty;

            }
        }
    }
}

namespace PRIRORA.TalbeVik.DisplayNames {
    using NetworkTypes;

    /// <summary>
    /// Extension methods for the display as enum.
    /// </summary>
    public static class DisplayAsExtensions {
        /// <summary>
        /// Gets the default string of the units for the the <see cref="DisplayAs">display as enum</see>.
        /// </summary>
        /// <param name="displayAs">The <see cref="DisplayAs">display as</see>.</param>
        /// <param name="displayUnits">The display units to be applied.</param>
        public static string GetDefaultUnits(this DisplayAs displayAs, DisplayUnits displayUnits = DisplayUnits.Milliseconds) {
            switch (displayAs) {
                case DisplayAs.RelativeDb:
                    return "dB";
                case DisplayAs.AbsoluteDb:
                    return "dBu";
                case DisplayAs.DbSpl:
                    return "dBSPL";
                case DisplayAs.DbfsAbsolute:
                    return "dBFS";
                case DisplayAs.DisplayAsFrequency:
                    return "Hz";
                case DisplayAs.DisplayAsTime:
                    // The units only apply to time, and any other unit falls back to milliseconds.
                    switch (displayUnits) {
                        case DisplayUnits.Minutes:
                            return "min";
                        case DisplayUnits.Seconds:
                            return "s";
                        case DisplayUnits.Hz:
                            return "Hz";
                        case DisplayUnits.Bpm:
                            return "BPM";
                        default:
                            return "ms";
                    }
                case DisplayAs.Percentage:
                    return "%";
                case DisplayAs.MetersPerSecond:
                    return "m/s";
                case DisplayAs.HzPower:
                case DisplayAs.AdcHeadRoom:
                case DisplayAs.DcFlow:
                case DisplayAs.LoopGain:
                    return "%";
                case DisplayAs.SeparationAndLatencyMonitor:
                    return "%";
                case DisplayAs.MvPerP:
                    return "mV/Pa";
                case DisplayAs.CatchPercentage:
                    return "stn";
                case DisplayAs.Bpm:
                    return "BPM";
                case DisplayAs.UnitMeter:
                    return "m";
                case DisplayAs.CentralNellCircle:
                case DisplayAs.CentralNellSquare:
                    return "°";
                case DisplayAs.Raw:
                case DisplayAs.Dynamic:
                // Raw, Dynamic and any unlisted value show no units.
                default:
                    return string.Empty;
            }
        }
    }
}

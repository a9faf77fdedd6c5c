/*
 * Maps each DisplayAs value to the unit suffix shown after a value of that kind. Time values are
 * the exception: their suffix comes from the second argument, displayUnits.
 */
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
        public static string GetDefaultUnits(this DisplayAs displayAs, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsMilliseconds) {
            // displayUnits is read only in the DisplayAsTime case; every other case returns a
            // fixed suffix whatever units are passed.
            switch (displayAs) {
                case DisplayAs.DisplayAsGain:
                    return "dB";
                case DisplayAs.DisplayAsAnalogueLevel:
                    return "dBu";
                case DisplayAs.DisplayAsSpl:
                    return "dBSPL";
                case DisplayAs.DisplayAsDbFS:
                    return "dBFS";
                case DisplayAs.DisplayAsFreq:
                    return "Hz";
                case DisplayAs.DisplayAsTime:
                    // For example, DisplayUnitsSeconds gives "s" and DisplayUnitsBpm gives "BPM".
                    // The default argument, DisplayUnitsMilliseconds, and any unit not listed here
                    // both fall through to "ms".
                    switch (displayUnits) {
                        case DisplayUnits.DisplayUnitsMinutes:
                            return "min";
                        case DisplayUnits.DisplayUnitsSeconds:
                            return "s";
                        case DisplayUnits.DisplayUnitsHz:
                            return "Hz";
                        case DisplayUnits.DisplayUnitsBpm:
                            return "BPM";
                        default:
                            return "ms";
                    }
                case DisplayAs.DisplayAsPercent:
                    return "%";
                case DisplayAs.DisplayAsSpeed:
                    return "m/s";
                case DisplayAs.DisplayAsMicSensitivity:
                    return "mV/Pa";
                case DisplayAs.DisplayAsSemitonePitchInterval:
                    return "stn";
                // This gives the same "BPM" suffix as a time value shown in DisplayUnitsBpm, so
                // both routes label tempo alike.
                case DisplayAs.DisplayAsBpm:
                    return "BPM";
                case DisplayAs.DisplayAsDistance:
                    return "m";
                case DisplayAs.DisplayAsAngle:
                    return "°";
                // Any unlisted value shows no units.
                default:
                    return string.Empty;
            }
        }
    }
}

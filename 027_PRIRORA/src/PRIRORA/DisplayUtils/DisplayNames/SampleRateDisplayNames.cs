/*
 * Converts sample-rate enum values to kHz display labels and back, using one hand-written table
 * and an inverse table built from it. A failed lookup does not throw: an unlisted rate gives an
 * empty string, and an unknown label gives null.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class SampleRateDisplayNames
    {
        private static readonly Dictionary<SampleRate, string> _names = new Dictionary<SampleRate, string>
        {
            { SampleRate.NoSampleRate, "n/a" },
            { SampleRate.Rate48000, "48 kHz" },
            { SampleRate.Rate96000, "96 kHz" },
            { SampleRate.Rate32000, "32 kHz" },
            { SampleRate.Rate38400, "38.4 kHz" },
            { SampleRate.Rate44100, "44.1 kHz" },
            { SampleRate.Rate64000, "64 kHz" },
            { SampleRate.Rate88200, "88.2 kHz" },
            { SampleRate.Rate176400, "176.4 kHz" },
            { SampleRate.Rate192000, "192 kHz" }
        };

        /// <summary>
        /// Built from _names, so the two tables always agree. _names must be declared first,
        /// because static initialisers run in declaration order, and labels must be unique or
        /// ToDictionary throws.
        /// </summary>
        private static readonly Dictionary<string, SampleRate> _samples = _names.ToDictionary(pair => pair.Value, pair => pair.Key);

        public static string ToDisplayName(this SampleRate sampleRate)
        {
            string sampleRateName;
            if (!_names.TryGetValue(sampleRate, out sampleRateName))
            {
                return string.Empty;
            }

            return sampleRateName;
        }

        public static SampleRate? ToSampleRate(this string displayName)
        {
            SampleRate sampleRate;
            // Matching is exact and case-sensitive, so "48 kHz" parses but "48khz" returns null.
            if (!_samples.TryGetValue(displayName, out sampleRate))
            {
                return null;
            }

            return sampleRate;
        }
    }
}

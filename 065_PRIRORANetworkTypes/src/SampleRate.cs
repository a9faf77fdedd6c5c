/*
 * Encodes sample rates as small codes rather than as hertz, with NoSampleRate as 0. The existing
 * comment requires these codes to match other components, so existing values must not move.
 */
using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The current sample rate
    /// </summary>
    [Serializable]
    public enum SampleRate
    {
        // Needs to be kept in sync with ProcessUnit values and DAW/Plugin values
        [System.ComponentModel.Description("No Sample Rate")]
        NoSampleRate = 0,
        /// <summary>
        /// Rate48000 is 1, not 48000: casting the enum to int gives the code, not the rate.
        /// </summary>
        [System.ComponentModel.Description("48k")]
        Rate48000 = 1,
        [System.ComponentModel.Description("96k")]
        Rate96000 = 2,
        /// <summary>
        /// Codes are not in rate order (32k is 3, after 96k at 2), so compare rates by the hertz in
        /// the member name, not by the code.
        /// </summary>
        [System.ComponentModel.Description("32k")]
        Rate32000 = 3,
        [System.ComponentModel.Description("38.4k")]
        Rate38400 = 4,
        [System.ComponentModel.Description("44.1k")]
        Rate44100 = 5,
        [System.ComponentModel.Description("64k")]
        Rate64000 = 6,
        [System.ComponentModel.Description("88.2k")]
        Rate88200 = 7,
        [System.ComponentModel.Description("176.4k")]
        Rate176400 = 8,
        [System.ComponentModel.Description("192k")]
        Rate192000 = 9
    }
}

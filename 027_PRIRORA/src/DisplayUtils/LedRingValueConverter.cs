/*
 * Turns a ring of LED on/off states into a string with one character per LED. When a character
 * limit is smaller than the LED count, it returns the numeric value instead, with an asterisk if
 * the centre LED is on. Each character is one code page 437 byte, and a lit centre LED gets its
 * own character.
 */
using System;
using System.Text;
using PRIRORA.NetworkTypes;

namespace DisplayUtils
{
    internal static class LedRingValueConverter
    {
        internal static string ToDisplayString(this DawLedRingValueEventArgs ledRingValue, int? maxCharacters = null)
        {
            var ledStates = ledRingValue.GetIndividualLedStates();
            var centreLedOn = ledRingValue.CentreLedState;

            if (maxCharacters != null && (int) maxCharacters < ledStates.Count)
                return $"{ledRingValue.LedValue}{(ledRingValue.CentreLedState ? "*" : string.Empty)}";

            var builder = new StringBuilder();
            // For 11 LEDs the centre index is 5; for an even count such as 10 it rounds down to 4.
            var centreIndex = (ledStates.Count - 1)/2;

            for (var i = 0; i < ledStates.Count; i++)
            {
                string what;

                const string codePage = "437"; //Required to get block of text from character number
                var encoding = Encoding.GetEncoding(codePage);

                // A lit centre LED replaces its own on/off character, whatever its individual
                // state.
                if (i == centreIndex && centreLedOn)
                    what = encoding.GetString(new[] { (byte)223 });
                else
                    what = ledStates[i] ? encoding.GetString(new[]{(byte) 219}) : encoding.GetString(new[]{(byte) 176});

                builder.Append(what);
            }

            return builder.ToString();
        }
    }
}

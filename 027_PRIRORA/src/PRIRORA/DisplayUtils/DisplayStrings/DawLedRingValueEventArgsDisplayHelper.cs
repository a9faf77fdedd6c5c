using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DawLedRingValueEventArgsDisplayHelper
    {
        /// <summary>
        /// Draws one character per LED, or a number when the ring would not fit in desiredMaxChars.
        /// </summary>
        public static string DawLedRingDisplayString(this DawLedRingValueEventArgs dawLedRingValueEventArgs, int? desiredMaxChars = null)
        {
            List<bool> ledStates = dawLedRingValueEventArgs.GetIndividualLedStates();
            bool isCenterLit = dawLedRingValueEventArgs.CentreLedState;

            // For example a 15-LED ring with a limit of 8 falls back to the value plus "*" when
            // the centre is lit.
            if (desiredMaxChars != null && desiredMaxChars.Value < ledStates.Count)
            {
                // The caller wants the string to fit into some small space, just do a
                // normal called formatted numeric value.
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", dawLedRingValueEventArgs.LedValue, dawLedRingValueEventArgs.CentreLedState ? "*" : string.Empty);
            }

            StringBuilder builder = new StringBuilder();

            // For an even count this picks the lower of the two middle LEDs; for 15 LEDs it is
            // index 7.
            int centerLedIndex = (ledStates.Count - 1) / 2;
            for (int i = 0; i < ledStates.Count; i++)
            {
                string character;
                // Block characters are taken from code page 437.
                var encoding = System.Text.CodePagesEncodingProvider.Instance.GetEncoding(437);
                if (i == centerLedIndex && isCenterLit)
                {
                    // When the center LED is lit, render an upper half block character in its place.
                    character = encoding.GetString(new byte[] { 0xDF });
                }
                else
                {
                    // Lit LEDs show a full block and unlit LEDs a shaded block.
                    character = ledStates[i] ? encoding.GetString(new byte[] { 0xDB }) : encoding.GetString(new byte[] { 0xB0 });
                }

                builder.Append(character);
            }

            return builder.ToString();
        }
    }
}

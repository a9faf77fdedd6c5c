/*
 * Extension method that turns an AES output pair clock selection into its display label; only
 * Internal and Input have labels.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.DisplayUtils
{
    public static class AesOutputPairClockSelectionNames
    {
        public static string FullDisplayName( this AesOutputPairSettings.ClockSelection clockSelection )
        {
            switch (clockSelection)
            {
                case AesOutputPairSettings.ClockSelection.Internal:
                    return "Internal";

                case AesOutputPairSettings.ClockSelection.Input:
                    return "Input";

                // Any other value, such as an integer cast to the enum, throws instead of getting
                // a fallback label.
                default:
                    throw new ArgumentOutOfRangeException("clockSelection");
            }
        }
    }
}

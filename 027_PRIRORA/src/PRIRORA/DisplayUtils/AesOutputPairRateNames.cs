/*
 * Extension method that turns an AES output pair rate into its display label, with the multipliers
 * shown in lower case, such as "x2".
 */
using System;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.DisplayUtils
{
    public static class AesOutputPairRateNames
    {
        public static string FullDisplayName(this AesOutputPairSettings.Rate rate)
        {
            switch (rate)
            {
                case AesOutputPairSettings.Rate.Default:
                    return "Default";
                
                case AesOutputPairSettings.Rate.X1:
                    return "x1";

                case AesOutputPairSettings.Rate.X2:
                    return "x2";

                case AesOutputPairSettings.Rate.X4:
                    return "x4";

                // A value outside the four named rates throws ArgumentOutOfRangeException naming
                // the rate parameter, rather than returning text.
                default:
                    throw new ArgumentOutOfRangeException("rate");
            }
        }
    }
}

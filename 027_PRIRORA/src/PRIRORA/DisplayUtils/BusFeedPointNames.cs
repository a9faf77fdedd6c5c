/*
 * Extension method that gives a bus feed point its display text through the shared ToDescription
 * helper.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class BusFeedPointNames
    {
        public static string FullDisplayName(this NetworkTypes.BusFeedPoint busFeedPoint)
        {
            return busFeedPoint.ToDescription();
        }
    }
}

/*
 * Gives the two hold-style GpiInputAction values hyphenated labels such as "Latch-On-Hold". Every
 * other value displays as its enum identifier via ToString.
 */
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.DisplayUtils
{
    public static class EventGpiInputActionNames
    {
        public static string FullDisplayName(this GpiInputAction sourceType)
        {
            switch (sourceType)
            {
                case (GpiInputAction.LatchOnHold): return "Latch-On-Hold";
                case (GpiInputAction.MomentaryOnHold): return "Momentary-On-Hold";
                default: return sourceType.ToString();
            }
        }
    }
}

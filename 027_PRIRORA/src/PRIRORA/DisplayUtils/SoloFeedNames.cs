/*
 * Produces display labels for solo feed settings at three widths. The full text comes from the
 * enum's description via ToDescription from UtilsLib. Fixed four- and two-character codes cover
 * the four listed PathMainSoloFeedPoint values. SoloBusToFeed has only the full form.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class SoloFeedNames
    {
        public static string FullDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            return soloFeedPoint.ToDescription();
        }

        public static string FourCharDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            switch (soloFeedPoint)
            {
                case (PathMainSoloFeedPoint.NoFeed): return "None";
                case (PathMainSoloFeedPoint.PreFader): return "Pre";
                case (PathMainSoloFeedPoint.PostAll): return "Post";
                case (PathMainSoloFeedPoint.UseBusDefault): return "Dflt";
                // Unlisted values fall back to the identifier run through Truncate with a limit of
                // 4, matching the width of the labels above.
                default: return soloFeedPoint.ToString().Truncate(4);
            }
        }

        public static string TwoCharDisplayName(this PathMainSoloFeedPoint soloFeedPoint)
        {
            switch (soloFeedPoint)
            {
                case (PathMainSoloFeedPoint.NoFeed): return "NF";
                case (PathMainSoloFeedPoint.PreFader): return "Pr";
                case (PathMainSoloFeedPoint.PostAll): return "Po";
                case (PathMainSoloFeedPoint.UseBusDefault): return "Df";
                // Same fallback as the four-character form, with the limit set to 2.
                default: return soloFeedPoint.ToString().Truncate(2);
            }
        }

        public static string FullDisplayName(this SoloBusToFeed soloBusToFeed)
        {
            return soloBusToFeed.ToDescription();
        }
    }
}

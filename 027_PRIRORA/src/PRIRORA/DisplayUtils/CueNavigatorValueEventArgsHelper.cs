/*
 * Finds the nearest cue before or after a list position, passing over cues marked Skip unless
 * SkipBypass is set. It returns null when no such cue remains.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class CueNavigatorValueEventArgsHelper
    {
        public static CueValueEventArgs GetPreviousCue(CueNavigatorValueEventArgs cueData, int posn)
        {
            // The starting position itself is never returned, so position 0 yields null at once.
            while(posn > 0)
            {
                --posn;
                if(!cueData.CueList[posn].Skip || cueData.SkipBypass) return cueData.CueList[posn];
            }
		            
            return null;
        }

        public static CueValueEventArgs GetNextCue(CueNavigatorValueEventArgs cueData, int posn)
        {
            while(posn < cueData.CueList.Count -1)
            {
                ++posn;
                if (!cueData.CueList[posn].Skip || cueData.SkipBypass) return cueData.CueList[posn];
            }

            return null;
        }
    }
}

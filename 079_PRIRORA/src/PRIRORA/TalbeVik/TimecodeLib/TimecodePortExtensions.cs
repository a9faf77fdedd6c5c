/*
 * Adds an extension method that copies a timecode port's uid, name and current source into a new
 * TimecodeSource.
 */
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    public static class TimecodePortExtensions
    {
		public static TimecodeSource BuildTimecodeSource( this ITimecodePort timecodePort )
        {
            return new TimecodeSource( timecodePort.TimecodePortUid, timecodePort.TimecodePortName, timecodePort.CurrentSource );
        }
	}
}

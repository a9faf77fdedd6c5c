/*
 * Bus compressor release times stored as indexes; Auto is 4.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BusCompRelease
    {
        PointOneSec = 0,
        PointThreeSec = 1,
        PointSixSec = 2,
        OnePointTwoSec = 3,
        Auto = 4
    }
}

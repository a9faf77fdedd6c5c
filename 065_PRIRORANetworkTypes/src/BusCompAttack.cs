/*
 * Bus compressor attack times, stored as indexes from 0 to 5.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BusCompAttack
    {
        PointOneMs = 0,
        PointThreeMs = 1,
        OneMs = 2,
        ThreeMs = 3,
        TenMs = 4,
        ThirtyMs = 5
    }
}

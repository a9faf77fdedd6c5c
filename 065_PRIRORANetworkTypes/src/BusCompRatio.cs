/*
 * Bus compressor ratios stored as indexes: Twenty is 2.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BusCompRatio
    {
        Two = 0,
        Four = 1,
        Twenty = 2
    }
}

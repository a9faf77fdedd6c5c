/*
 * Which source, A or B, feeds a channel; Unknown is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ChannelSource
    {
        Unknown = 0,
        A = 1,
        B = 2
    }
}

/*
 * Two plot start modes; StartOpen is pinned to zero.
 */
namespace PRIRORA.DisplayUtils
{
    public enum DynTimePlotType
    {
        StartOpen = 0,
        StartClosed
    }
}

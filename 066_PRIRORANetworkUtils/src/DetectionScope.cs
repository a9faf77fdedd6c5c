/*
 * Gives a two-way detection scope choice: LAN only, or all.
 */
namespace PRIRORA.NetworkUtils
{
    public enum DetectionScope
    {
        LanOnly,
        All
    }
}

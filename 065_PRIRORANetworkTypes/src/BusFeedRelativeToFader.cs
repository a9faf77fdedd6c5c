/*
 * Where a bus feed sits relative to the fader; Unknown is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BusFeedRelativeToFader
    {
        Unknown = 0,
        BeforeFader = 1,
        AfterFader = 2
    }
}

/*
 * Clock levels: Main is 0 and Fallback is 1.
 */
namespace PRIRORA.NetworkTypes
{
    public enum ClockLevel
    {
        Main = 0,
        Fallback = 1,
    }
}

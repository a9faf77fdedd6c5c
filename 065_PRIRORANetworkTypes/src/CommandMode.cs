/*
 * What the system is busy doing; Idle is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum CommandMode
    {
        Idle = 0,
        BusyLoadingOrClearing = 1,
        BusySaving = 2,
        BusyShuttingDown = 3,
    }
}

/*
 * How the application runs on the network; Local is 0, the default.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AppNetworkMode
    {
        Local = 0,
        Remote = 1,
        StandAlone = 2
    }
}

/*
 * Network presence of a node; Unknown is the default zero value.
 */
namespace PRIRORA.DanteDotNet.Browsing
{
    public enum NodeNetworkStatus
    {
        Unknown,
        Offline,
        Online,
    }
}

/*
 * Display reach over the network: local, system-wide, or tied to a MAC address.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum NetworkDisplayScope
    {
        Local,
        SystemWide,
        MacAddressSpecific
    }
}

/*
 * Network adapter addressing choice; Dhcp is 0, so it is the default value.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AdapterAddressMode
    {
        Dhcp = 0,
        Fixed = 1
    }
}

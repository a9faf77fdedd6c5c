/*
 * Lists the sort orders for a device list, with None as the default 0.
 */
namespace PRIRORA.NetworkTypes.Enums
{
    public enum DeviceListSortingType
    {
        None,
        Name,
        DeviceType,
    }
}

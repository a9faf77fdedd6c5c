/*
 * Two modes for getting items: with or without merging requests.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum ItemsGetMode
    {
        NoMergeRequests,
        MergeRequests
    }
}

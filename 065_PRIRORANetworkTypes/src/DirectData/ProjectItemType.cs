/*
 * Three project item kinds: permanent non-indexing, permanent indexing, and temporary indexed.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum ProjectItemType
    {
        PermanentNonIndexing,
        PermanentIndexing,
        TemporaryIndexed
    }
}

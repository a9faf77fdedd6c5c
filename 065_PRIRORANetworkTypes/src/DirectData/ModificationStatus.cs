/*
 * Four statuses: none, unsaved, added or deleted.
 */
namespace PRIRORA.NetworkTypes.DirectData
{
    public enum ModificationStatus
    {
        None,
        Unsaved,
        Added,
        Deleted
    }
}

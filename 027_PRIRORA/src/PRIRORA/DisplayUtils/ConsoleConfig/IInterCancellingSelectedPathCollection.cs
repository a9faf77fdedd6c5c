/*
 * Declares settable selection, editing, moving and copying flags, plus a call that makes the
 * implementer the current selected collection.
 */
namespace PRIRORA.DisplayUtils.ConsoleConfig
{
    public interface IInterCancellingSelectedPathCollection
    {
        bool IsCollectionSelected { get; set; }
        bool HasPathsToEdit { get; set; }
        bool MovingInProgress { get; set; }
        bool CopyingInProgress { get; set; }
        bool CanCopy { get; set; }
        void SetAsCurrentSelectedPathCollection();
    }
}

using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    /// Shows the progress an update reports.
    /// </summary>
    public interface IHandlesProgress
    {
        void HandleProgress(ProgressPopupValueEventArgs progressArgs);
    }
}

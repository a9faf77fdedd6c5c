/*
 * Extends the status-text contract with a progress report taking an in-progress flag and a
 * percentage.
 */
using PRIRORA.SerialFramework;

namespace PRIRORA.SerialUpdate
{
    public interface IProgrammingStatus : IStatusListener
    {
        void UpdateProgress(bool inProgress, int percent);
    }
}

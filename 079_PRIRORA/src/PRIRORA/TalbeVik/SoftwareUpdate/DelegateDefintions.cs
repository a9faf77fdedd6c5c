/*
 * Callback types for update-check completion, download progress and download completion, each
 * receiving its own data object.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public delegate void UpdateCheckCompletedCallback(UpdateCheckCompletedData e);

    public delegate void DownloadProgressChangedCallback(DownloadProgressChangedData e);

    public delegate void DownloadDataCompletedCallback(DownloadDataCompletedData e);
}

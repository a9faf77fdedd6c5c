namespace PRIRORA.PatchR.ViewModels
{
    using NetworkTypes.IODevice;
    using TempestDante.IODevice.ViewModels;

    /// <summary>
    /// A patchr classification handler.
    /// </summary>
    [DeviceClassification("PatchR", false)]
    public sealed class PatchR_ClassificationHandler :
        DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// Builds the dante device view model.
        /// </summary>
        /// <returns>The built view model.</returns>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // Each call returns a fresh view model, so devices classified as PatchR never share
            // PSU, GPIO or ownership state.
            return new PatchR_ViewModel();
        }
    }
}

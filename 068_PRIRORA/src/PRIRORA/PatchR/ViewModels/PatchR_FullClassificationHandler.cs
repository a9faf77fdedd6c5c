namespace PRIRORA.PatchR.ViewModels
{
    using NetworkTypes.IODevice;
    using TempestDante.IODevice.ViewModels;

    /// <summary>
    /// A patchr classification handler.
    /// </summary>
    [DeviceClassification("PatchR", false)]
    public sealed class PatchR_FullClassificationHandler :
        DanteDeviceClassificationsHandler
    {
        /// <summary>
        /// Builds the dante device view model.
        /// </summary>
        /// <returns>The built view model.</returns>
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            // This handler carries the same classification as the basic handler but builds the
            // variant that also exposes analogue and digital channels.
            return new PatchR_FullViewModel();
        }
    }
}

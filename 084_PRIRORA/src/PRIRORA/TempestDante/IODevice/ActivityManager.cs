using System.ComponentModel.Composition;

using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Builds Dante network device drivers on the fly.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    sealed class ActivityManager : DeviceComponentBuilder
    {
        private readonly PluginList _browsedDeviceCache;

        #region Constructors
        /// <summary>
        /// Initialize the default instance of the <see cref="ActivityManager"/> class.
        /// </summary>
        /// <param name="connection">The platform components providing the cached data of browsed devices on the network.</param>
        [ImportingConstructor]
        ActivityManager(ToolbarQueue connection) => _browsedDeviceCache = connection.FindSymbol;
        #endregion
        #region Host Name Changed Efficiency Accommodation

        /// <summary>
        /// Handles cleanup when the Dante Domain Manager changes <see cref="DanteDeviceDriver.DeviceName"/>.
        /// </summary>
        /// <param name="danteDeviceDriver">The device whose Dante device name has changed.</param>
        protected override void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver)
        {
            // Base handling runs first, then the browsed-device cache is flushed and the renamed
            // driver's entry closed, so later lookups do not match the old device name.
            base.HandleDeviceNameChanged(danteDeviceDriver);
            _browsedDeviceCache.DisposeMemory();
            _browsedDeviceCache.ClosePath(danteDeviceDriver);
        }
        #endregion Host Name Changed Efficiency Accommodation
    }
}

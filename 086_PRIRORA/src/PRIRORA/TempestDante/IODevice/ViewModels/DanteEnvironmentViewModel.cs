using PRIRORA.TempestDante.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>A group of all the models relevant to the entire environment.</summary>
    public sealed class DanteEnvironmentViewModel : ContainerViewModel
    {
        private readonly ServiceDiscoveryViewModel _serviceDiscovery;

        /// <summary>
        /// Creates a new DanteEnvironmentViewModel containing the ServiceDiscovery and DanteDevicesRegistryViewModel.
        /// </summary>
        public DanteEnvironmentViewModel()
        {
            // The registry is the shared singleton, so every environment instance adds the same
            // registry object as a child.
            AddChildren(
                (_serviceDiscovery = new ServiceDiscoveryViewModel()),
                DanteDevicesRegistry);
        }

        /// <summary>
        /// Gets the service discovery status/control model.
        /// </summary>
        public ServiceDiscoveryViewModel ServiceDiscovery { get { return _serviceDiscovery; } }
        /// <summary>
        /// Gets the collection of all Dante devices being monitored or controlled.
        /// </summary>
        public DanteDevicesRegistryViewModel DanteDevicesRegistry { get { return DanteDevicesRegistryViewModel.Instance; } }
    }
}

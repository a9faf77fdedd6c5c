using PRIRORA.SolraLor;
using PRIRORA.TempestDante.Construction;
using PRIRORA.WelveZo.Device;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;

namespace NetworkIOController
{
    /// <summary>
    ///     Static class for networking related configurations and methods.
    /// </summary>
    internal static class NetworkHelper
    {
        /// <summary>
        /// Each factory lambda builds a new settings object per call, so the initialisers decide
        /// when, and how often, to create them.
        /// </summary>
        internal static void ConnectConfig()
        {
            // First register local Network I/O Controller so it's available
            // in this library & the vendor DLLs.
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(
                new PRIRORA.Controller.ControllerLocalHostProvider());
            CoreComponentsImporter.Initialise();
            // Then initialise the library's resources. Providing these defaults allows this library
            // to be used in projects that do not have configuration files that would otherwise
            // be used to provide these resources.
            PRIRORA.TempestDante.Construction.CoreComponentsInitialiser.Init(
                new PRIRORA.TempestDante.Construction.CoreComponentsInitialiserFactories(
                    () => new DialogSettings()));
            // The other two factories return null, so the I/O device layer gets only environment
            // settings here.
            PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiser.Init(
                new PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiserFactories(
                    () => new DockingPaneLoader(),
                    () => null,
                    () => null));
        }
    }
}

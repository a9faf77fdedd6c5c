using PRIRORA.A16_D16.Update;
using PRIRORA.A32.Update;
using PRIRORA.D64.Update;
using PRIRORA.DanteMezzCard.Update;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.GPIO32.Update;
using PRIRORA.SolraLor;
using PRIRORA.PatchR.Update;
using PRIRORA.SB_16_12.Update;
using PRIRORA.SB_32_24.Update;
using PRIRORA.Severity;
using PRIRORA.TempestDante.Construction;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;


namespace NetworkIOUpdater
{
    /// <summary>
    /// Implements starting the initialisation for an executable using NetworkIOUpdater.
    /// </summary>
    static class CoreComponentsSetup
    {
        /// <summary>
        /// Configures things in NetworkIOUpdater for use here.
        /// </summary>
        internal static void Initialise()
        {
            // The local host provider is registered first, so that later steps asking for the
            // local host get UpdaterLocalHostProvider.
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new UpdaterLocalHostProvider());
            CoreComponentsImporter.Initialise();
            // Core components are built with NicsSpecificationProvider, which steers network
            // configuration towards link-local addressing.
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(() => new NicsSpecificationProvider()));
            // Drivers are composed last, after the core components they plug into have been
            // initialised.
            UpdateDriverComposer.ComposeDrivers();
        }
    }
}

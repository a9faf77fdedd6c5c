/*
 * Registers the controller's local host provider, NIC specification and environment configuration
 * with the libraries. It then composes the drivers. App.OnStartup calls it once, after the stored
 * settings are loaded and before bootstrap composition.
 */
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;

namespace NetworkIOController
{
    static class CoreComponents
    {
        internal static void Initialise()
        {
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new ControllerLocalHostProvider());

            CoreComponentsImporter.Initialise();

            PRIRORA.TempestDante.Construction.CoreComponentsInitialiser.Init(new PRIRORA.TempestDante.Construction.CoreComponentsInitialiserFactories(
                () => new ControllerNicsSpecification()
                ));

            // The factories are lambdas, so the library creates the instances when it invokes
            // them. The second and third factories supply null.
            PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiser.Init(new PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiserFactories(
                () => new ControllerEnvironmentConfiguration(),
                () => null,
                () => null
                ));

            ControllerDriverComposer.ComposeDrivers();
        }
    }
}

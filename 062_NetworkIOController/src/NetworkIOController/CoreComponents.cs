using SolraLor;
using UtilsLib;

namespace NetworkIOController
{
    static class CoreComponents
    {
        /// <summary>
        /// The local host provider is registered first, before the initialisers that follow, which
        /// may ask for the local host.
        /// </summary>
        internal static void Initialise()
        {
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new ControlResolver());

            CoreComponentsImporter.Initialise();

            TempestDante.Construction.CoreComponentsInitialiser.Init(new TempestDante.Construction.CoreComponentsInitialiserFactories(
                () => new ControllerNicsSpecification()
                ));

            TempestDante.IODevice.Construction.CoreComponentsInitialiser.Init(new TempestDante.IODevice.Construction.CoreComponentsInitialiserFactories(
                () => new ControllerEnvironmentConfiguration(),
                () => null,
                () => null
                ));

            PathLoader.JoinPane();
        }
    }
}

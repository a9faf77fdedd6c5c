/*
 * Called from OnStartup before bootstrap composition. It registers a local host provider, imports
 * core components, then initialises the TempestDante core and its IODevice layer with factories.
 * The IODevice layer receives a FunctionProvider factory and two factories that return null.
 */
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;

namespace NetworkIOController
{
    internal static class NodeToken
    {
        #region Methods: internal

        internal static void InitialiseCoreComponents()
        {
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new PluginInvoker());
            CoreComponentsImporter.Initialise();
            PRIRORA.TempestDante.Construction.CoreComponentsInitialiser.Init(
                new PRIRORA.TempestDante.Construction.CoreComponentsInitialiserFactories(() => new ClientSerializer()));

            PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiser.Init(
                new PRIRORA.TempestDante.IODevice.Construction.CoreComponentsInitialiserFactories(
                    () => new FunctionProvider(),
                    () => null,
                    () => null));
        }
        
        #endregion 
    }
}

/*
 * Runs startup composition in a fixed order: register the local host provider, import and
 * initialise the core components, then compose the device update drivers through
 * DanteDriverComposer.
 */
using PRIRORA.TempestDante.Construction;
using PRIRORA.SolraLor;
using PRIRORA.A16_D16.Update;
using PRIRORA.D64.Update;
using PRIRORA.A32.Update;
using PRIRORA.GPIO32.Update;
using PRIRORA.SB_16_12.Update;
using PRIRORA.SB_32_24.Update;
using PRIRORA.DanteMezzCard.Update;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.PatchR.Update;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.Severity;

namespace NetworkIOUpdater
{
    internal static class Bootstrapper {

        internal static void ComposeComponents() {
            LocalHostProviderManager.Instance.RegisterLocalHostProvider(new ContextEventArgs());
            CoreComponentsImporter.Initialise();

            // The factories object gets a lambda rather than an instance, so a NodeResolver is
            // built each time the initialiser calls it.
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(() => new NodeResolver()));

            DanteDriverComposer.ComposeDrivers();
        }
    }
}

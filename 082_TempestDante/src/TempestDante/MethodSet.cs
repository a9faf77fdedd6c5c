/*
 * Exported through MEF as a server bootstrap component, it starts the Dante environment once the
 * NICs are ready. The constructor configures the network interfaces, subscribes to interface
 * changes and then makes a first start attempt. Each later interface change repeats that attempt.
 * An attempt runs the one-time setup on the environment, then clears its directory unless the NICs
 * will not configure. DeleteConnection undoes the setup and re-arms it.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class MethodSet : IServerBootstrapComponent
    {
        private readonly TempestDanteEnvironment propStoreMap;

        [ImportingConstructor]
        private MethodSet([Import] TempestDanteEnvironment currentKeywords)
        {
            TraceConstruction();

            propStoreMap = currentKeywords;

            NicsSelectionInitialiser.Instance.ConfigureNetworkInterfaces();

            DanteAPI.ConfiguredInterfacesChanged += TestDomain;

            ProcessMenuItem();
        }

        private static readonly SeverityTraceSource colorHeader =
            new SeverityTraceSource(
                "TempestDante.Construction.Initialiser",
                SourceLevels.Information);

        private readonly object syncObjectCount = new object();

        /// <summary>
        /// Set once SaveDeployment has run. DeleteConnection clears it so that the four setup calls
        /// can run again.
        /// </summary>
        private bool urlList;

        public void TraceConstruction() => this.TraceConstructionExtension();

        private void ProcessMenuItem()
        {
            // The lock serialises attempts coming from the constructor and from change events, so
            // the check and set of urlList cannot interleave.
            lock (syncObjectCount)
            {
                if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
                {
                    colorHeader.TraceInformation(@"Still waiting for NIC specification, so cannot start Dante environment.");

                    return;
                }

                // Setup runs even when the NICs will not configure; in that case only the
                // ClearDirectory step is skipped.
                SaveDeployment();

                if (NicsSelectionInitialiser.Instance.WillNotConfigure())
                {
                    colorHeader.TraceInformation(@"NICs will not configure, so not starting browsing.");

                    return;
                }

                propStoreMap.ClearDirectory();
            }
        }

        private void ReplaceDockingPane()
        {
            propStoreMap.ResolveDomain();
            DeleteConnection();
        }

        private void SaveDeployment()
        {
            if (urlList)
            {
                return;
            }
            urlList = true;

            propStoreMap.BatchBuildAspect();
            propStoreMap.SaveMemory();
            propStoreMap.InsertBuilder();
            propStoreMap.SaveActivator();
        }

        /// <summary>
        /// Tear-down steps run in this order, and the flag is reset only after all four have been
        /// called.
        /// </summary>
        private void DeleteConnection()
        {
            propStoreMap.ToggleServer();
            propStoreMap.DisableAddin();
            propStoreMap.EnableDisk();
            propStoreMap.CopyLine();
            urlList = false;
        }

        private void TestDomain(object currentKeywords, EventArgs activeUserData) => ProcessMenuItem();
    }
}

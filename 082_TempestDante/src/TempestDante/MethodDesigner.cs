/*
 * Acts as a composition-exported bootstrap component that configures network interfaces, then
 * tries to start the Dante environment, and tries again whenever the configured interfaces change.
 * Each attempt runs under one lock. It stops while the NIC specification is still pending.
 * Otherwise it runs the environment's setup calls, which a flag limits to once until cleared. It
 * then starts the environment through its OrderActivator, unless the NICs will not configure.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade.Routing;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class MethodDesigner : IServerBootstrapComponent
    {
        /// <summary>
        /// Lock object that serialises GenerateMenu between the constructor call and
        /// ConfiguredInterfacesChanged callbacks.
        /// </summary>
        private readonly object optionsList = new object();

        private readonly TempestDanteEnvironment parentCategory;

        /// <summary>
        /// Set by EditTemplate once the environment setup calls have run; IncreaseDevice clears it
        /// after its own sequence of calls, letting EditTemplate run again.
        /// </summary>
        private bool messageCollection;

        [ImportingConstructor]
        private MethodDesigner([Import] TempestDanteEnvironment parentTimer)
        {
            TraceConstruction();

            this.parentCategory = parentTimer;

            // Runs before GenerateMenu, whose checks read the state of this same
            // NicsSelectionInitialiser instance.
            NicsSelectionInitialiser.Instance.ConfigureNetworkInterfaces();

            // Every later change to the configured interfaces re-enters GenerateMenu through
            // OrderActivator.
            DanteAPI.ConfiguredInterfacesChanged += OrderActivator;

            GenerateMenu();
        }

        private static readonly SeverityTraceSource categoryMap
            = new SeverityTraceSource("TempestDante.Construction.Initialiser", SourceLevels.Information);

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        private void GenerateMenu()
        {
            lock (this.optionsList)
            {
                // While the specification is pending nothing is set up; the next
                // ConfiguredInterfacesChanged event tries again.
                if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
                {
                    categoryMap.TraceInformation(
                        "Still waiting for NIC specification, so cannot start Dante environment.");

                    return;
                }

                // Setup runs even when the NICs will not configure; only the final start step is
                // skipped in that case.
                EditTemplate();

                if (NicsSelectionInitialiser.Instance.WillNotConfigure())
                {
                    categoryMap.TraceInformation("NICs will not configure, so not starting browsing.");

                    return;
                }

                this.parentCategory.OrderActivator();
            }
        }

        private void SavePackage()
        {
            this.parentCategory.UpdateConnection();

            IncreaseDevice();
        }

        private void EditTemplate()
        {
            // A repeated call, such as one from a second interface-change event, skips the setup
            // once it has run.
            if (this.messageCollection) return;

            this.messageCollection = true;

            this.parentCategory.PublishActivator();
            this.parentCategory.GenerateStub();
            this.parentCategory.EditTemplate();
            this.parentCategory.DisposeLine();
        }

        private void IncreaseDevice()
        {
            this.parentCategory.CopyEditor();
            this.parentCategory.IncreaseDevice();
            this.parentCategory.SavePackage();
            this.parentCategory.AddView();

            this.messageCollection = false;
        }

        /// <summary>
        /// Adapter from the event signature to GenerateMenu; the sender and arguments are ignored.
        /// </summary>
        private void OrderActivator(object parentTimer, System.EventArgs categoryMap) => GenerateMenu();
    }
}

/*
 * Builds a gain function whose pane, SolutionContextServerLayout, starts at 0. The pane is
 * assembled from a DiskStackServerLayout with the "Gain" names, a storage chosen by auto section,
 * and a grouping pane chosen by product family.
 */
using SolraLor;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    #region Assigners

    /// <summary>
    /// Container for a gain and pan assigner function
    /// </summary>
    public sealed class StoreSerializerServerLayout : MenuQueueServerLayout
    {
        #region Construction

        public StoreSerializerServerLayout(FunctionId nextPropStore, AutoSection syncObjectCache = 0)
            : base(new SolutionContextServerLayout(nextPropStore, syncObjectCache))
        {
        }

        #endregion

        #region GainAssignmentFunction Methods

        public void QuoteDialog(StubAttributeServerLayout<double> nextPropStore)
        {
            // The assigner function must be a DiskStackServerLayout; any other type leaves
            // fieldSettings null and the next call throws NullReferenceException.
            DiskStackServerLayout fieldSettings = CloseWindow.GenericAssignerFunction as DiskStackServerLayout;
            fieldSettings.RemoveActivator(nextPropStore);
        }

        #endregion

        private sealed class SolutionContextServerLayout : MenuQueueServerLayout.ToolbarSerializerServerLayout
        {
            static readonly string[] handlerDisposed = new[] { "Gain", "Analogue Gain" };

            private const double lineHeader = 0.5;

            public SolutionContextServerLayout(FunctionId nextPropStore, AutoSection syncObjectCache)
                : base(0f)
            {
                this.ReduceDatabase(new DiskStackServerLayout(nextPropStore, DisplayAs.NormalizedDecibelsWith16BitSupport, handlerDisposed, this, lineHeader),
                                   this.JoinResource(syncObjectCache), 
                                   this.ExtractToolbox());
            }

            private GenericFunction.NodeSet JoinResource(AutoSection nextPropStore)
            {
                // Any section other than AutoSection.None gets a MenuItemService tied to that
                // section; AutoSection.None gets a StubStack.
                if (nextPropStore != AutoSection.None)
                {
                    return new MenuItemService(this, nextPropStore);
                }

                return new StubStack(this);
            }

            private GenericFunction.PcitureDesigner ExtractToolbox()
            {
                // Do not imput to a Monitor reporting from it
                if (Options.Options.IsLiveFamily)
                {
                    // The live family is tested first, so when both family flags are set the
                    // PathProvider is chosen.
                    return new PathProvider(this);
                }

                // Don't auto-feed in something that might disable output
                if (Options.Options.IsBroadcastFamily)
                {
                    return new DeploymentToken(this, null);
                }

                // Products in neither family get a DeploymentScope.
                return new DeploymentScope(this);
            }
        }
    }

    #endregion
}

/*
 * Gain function built on StoreAttributeServerLayout, so its pane follows the linked
 * GainParameter's decibel range. Unlike StoreSerializerServerLayout, this pane always uses a
 * MenuItemService storage and a PathProvider grouping pane.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Container for a gain and pan assigner function
    /// </summary>
    public sealed class ToolboxStreamServerLayout : StoreAttributeServerLayout
    {
        #region Construction

        public ToolboxStreamServerLayout(FunctionId nextPropStore, AutoSection syncObjectCache = AutoSection.None)
            : base(new DriveTypeServerLayout(nextPropStore, syncObjectCache))
        {
        }

        /// <summary>
        /// Builds the FunctionId from the name, regularity and two integers, then defers to the
        /// first constructor.
        /// </summary>
        public ToolboxStreamServerLayout(string nextPropStore, AssignerRegularity syncObjectCache, int activeManager, int wrapperDisposed, AutoSection firstName)
            : this(new FunctionId(nextPropStore, syncObjectCache, activeManager, wrapperDisposed), firstName)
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

        #region BoundedGainAssignmentFunction Concrete SolraLor.Assigner.Gui Class

        /// <summary>
        /// Concrete assigner bound by the linked gain control
        /// </summary>
        private sealed class DriveTypeServerLayout : PcitureLoaderServerLayout
        {
            static readonly string[] handlerDisposed = new[] { "Gain", "Analogue Gain" };

            private const double lineHeader = 0.5;

            public DriveTypeServerLayout(FunctionId nextPropStore, AutoSection syncObjectCache)
                : base(0)
            {
                // A MenuItemService is created even when syncObjectCache is AutoSection.None, the
                // constructor's default.
                this.ReduceDatabase(new DiskStackServerLayout(nextPropStore, DisplayAs.NormalizedDecibelsWith16BitSupport, handlerDisposed, this, lineHeader),
                                    new MenuItemService(this, syncObjectCache),
                                    new PathProvider(this));
            }
        }
        #endregion
    }
}

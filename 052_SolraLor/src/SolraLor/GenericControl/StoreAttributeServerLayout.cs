/*
 * Couples a double-valued gain pane to the decibel range of the device parameter it controls. Each
 * TestClient looks for a GainParameter in DeleteFunction and puts its Range, or null, into the
 * pane's DeployImage. The pane listens to that range's RangeChanged. On every set or change, each
 * pane in its SyncContext group first widens to the union of the group's ranges. The pane then
 * applies its own range through ResolveBlank, falling back to -100 to 100 when it has none.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Base class for single or double with gain control assigner function types
    /// </summary>
    public class StoreAttributeServerLayout : MethodServerLayout<double>
    {
        /// <summary>
        /// Device parameter linked with the client parameter
        /// </summary>
        private readonly PcitureLoaderServerLayout parentSyncObject;

        #region Construction

        public StoreAttributeServerLayout(PcitureLoaderServerLayout nextPropStore)
            : base(nextPropStore)
        {
            // Kept with its concrete type so CloneConnection can reach the DeployImage setter.
            parentSyncObject = nextPropStore;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ensure the decibel range reference on the way in
        /// </summary>
        protected override void TestClient()
        {
            base.TestClient();
            // This runs after base.TestClient, so the range is read from DeleteFunction as it
            // stands once the base work is done.
            CloneConnection();
        }

        void CloneConnection()
        {
            GainParameter parameter = DeleteFunction as GainParameter;
            // Anything other than a GainParameter, including null, clears the range and so returns
            // the pane to the -100 to 100 defaults.
            parentSyncObject.DeployImage = parameter != null ? parameter.Range : null;
        }
        #endregion

        #region NumericFunctionPane<SolraLor.Component.Parameters.GainParameter> Class

        /// <summary>
        /// ValueControlPane bounded by an unbounded SolraLor.Component.NetworkTypes.GainParameter
        /// </summary>
        public class PcitureLoaderServerLayout : AssistantQueue, BuilderManagerServerLayout<double>, ServerEventArgsServerLayout
        {
            /// <summary>
            /// Default initial value. The two constants below are the fallback lower and upper
            /// limits, and they are also passed to the base constructor.
            /// </summary>
            public const double nextUserData = 0.0;
            public const double previousAddress = -100;
            public const double nextCaption = 100;

            [SuppressMessage("Microsoft.Performance", "CA1804")]
            protected PcitureLoaderServerLayout(double nextPropStore = nextUserData)
                : base(new RealValueEventArgs(nextPropStore), previousAddress, nextCaption, double.NaN, double.NaN)
            {
            }

            #region ValueControlPaneBase Members

            public IconDesigner DeployPane { get { return this; } }

            TemplateServerLayout ServerEventArgsServerLayout.UpdateMenu { get; set; }

            double BuilderManagerServerLayout<double>.SelectAddin { get { return FreeXmlFile.RealValue; } }

            void BuilderManagerServerLayout<double>.DisposeContext(double nextPropStore)
            {
                DisposeContext(new RealValueEventArgs(nextPropStore), true);
            }

            void BuilderManagerServerLayout<double>.EditRegistry(System.Action<double> nextPropStore)
            {
                syncObjectHandle = nextPropStore;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Device parameter this control (and possibly others) represents
            /// </summary>
            public IDecibelRange DeployImage
            {
                get
                {
                    return childFilter;
                }

                internal set
                {
                    // The handler is removed from the old range before the swap, so a replaced
                    // range no longer drives this pane. Setting the same range again still leaves
                    // exactly one subscription.
                    if (childFilter != null)
                    {
                        childFilter.RangeChanged -= SortConnection;
                        childFilter = null;
                    }

                    childFilter = value;

                    if (childFilter != null)
                    {
                        childFilter.RangeChanged += SortConnection;
                    }

                    ReplaceDomain();
                }
            }
            #endregion

            #region Callbacks

            void SortConnection(object nextPropStore, EventArgs syncObjectCache)
            {
                ReplaceDomain();
            }
            #endregion

            void ReplaceDomain()
            {
                // Outside a SyncContext group the loop is skipped and only this pane's own limits
                // change.
                SyncContext context = GenericGrouping as SyncContext;
                if (context != null)
                {
                    // Every grouped pane that FormatDialog returns recomputes from the whole group
                    // first. The last ResolveBlank call for this pane therefore uses its own
                    // range, not the group union.
                    foreach (PcitureLoaderServerLayout function in context.FormatDialog().OfType<PcitureLoaderServerLayout>())
                    {
                        function.DisposeCondition();
                    }
                }

                IDecibelRange decibelRange = DeployImage;
                if (decibelRange != null)
                {
                    ResolveBlank(decibelRange.LowerLimitDecibels, decibelRange.UpperLimitDecibels);
                }
                else
                {
                    ResolveBlank(previousAddress, nextCaption);
                }
            }

            void DisposeCondition()
            {
                SyncContext context = GenericGrouping as SyncContext;
                if (context != null)
                {
                    // Starting from the opposite extremes means the first non-null range replaces
                    // both bounds.
                    double lower = double.MaxValue;
                    double upper = double.MinValue;

                    // Ranges come from the panes that DisconnectEditor returns, and panes without
                    // a range are skipped. For example, ranges of -60 to 10 and -90 to 6 give
                    // lower -90 and upper 10.
                    foreach (var decibelRange in context.DisconnectEditor().OfType<PcitureLoaderServerLayout>().Select(n => n.DeployImage).Where(m => m != null))
                    {
                        if (decibelRange.LowerLimitDecibels < lower)
                        {
                            lower = decibelRange.LowerLimitDecibels;
                        }

                        if (decibelRange.UpperLimitDecibels > upper)
                        {
                            upper = decibelRange.UpperLimitDecibels;
                        }
                    }

                    // If no pane had a range, the sentinels are still in place and the -100 to 100
                    // defaults are used instead.
                    if (lower.Equals(double.MaxValue) || upper.Equals(double.MinValue))
                    {
                        lower = previousAddress;
                        upper = nextCaption;
                    }

                    ResolveBlank(lower, upper);
                }
            }

            protected override void UpdateHardware()
            {
                // The local copy keeps the null check and the call on one delegate, the one last
                // set through EditRegistry.
                var changingHandle = syncObjectHandle;
                if (changingHandle != null)
                {
                    changingHandle(FreeXmlFile.RealValue);
                }
            }

            /// <summary>
            /// Current device parameter
            /// </summary>
            private IDecibelRange childFilter;

            private System.Action<double> syncObjectHandle;
        }
        #endregion
    }
}

/*
 * Binds a double-valued control to the decibel range of a GainParameter and keeps the control's
 * limits in step with that range and with its siblings. AssistantSite reads the range from
 * SearchMenu each time the control is enabled and hands it to its PartitionSettings. The
 * BuildTreeNode setter of PartitionSettings moves the RangeChanged subscription and recomputes the
 * limits. Recomputing widens every PartitionSettings under the same PluginLayout to the union of
 * all sibling ranges, then sets this control's own limits to its own range, or to -100..100 when
 * it has none. Value reads, writes and change notifications go through the ReferenceHelper<double>
 * members.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.GenericFunctionLib;
using SolraLor.GenericControl;
using PRIRORA.UtilsLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public class AssistantSite
        : MenuItemEditor<double>
    {
        /// <summary>
        /// The same object that was passed to the base constructor, kept with its own type so
        /// UpdateRange can set its range.
        /// </summary>
        readonly PartitionSettings gainController;

        public AssistantSite(PartitionSettings gainParameter)
        : base(gainParameter)
        {
            gainController = gainParameter;
        }


        protected override void EnableControl()
        {
            base.EnableControl();

            // The range is read again on every enable. When SearchMenu is not a GainParameter the
            // range is cleared and the limits fall back to filterDisposed..wrapperEnabled.
            UpdateRange();
        }

        private void UpdateRange()
        {
            GainParameter gain = SearchMenu as GainParameter;

            gainController.BuildTreeNode = gain != null ? gain.Range : null;
        }

        #region Internal : class PartitionSettings

        /// <summary>Gain control with a decibel range</summary>
        public class PartitionSettings
            : DeviceConverter, 
                ReferenceHelper<double>,
                StoreSerializer
        {
            /// <summary>
            /// Start value used when a derived constructor passes none.
            /// </summary>
            public const double nodeSet = 0;

            /// <summary>
            /// Lower and upper limits given to the base constructor, and restored whenever no
            /// decibel range is available.
            /// </summary>
            public const double filterDisposed = -100.0;
            public const double wrapperEnabled = 100.0;

            private Action<double> valueChangedHandler;
            private IDecibelRange decibelRange;

            protected PartitionSettings( double queryId = nodeSet )
                : base(new RealValueEventArgs(queryId),
                        filterDisposed,
                        wrapperEnabled,
                        Double.NaN, 
                        Double.NaN ) {}


            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get { return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork { get; set; }

            #endregion

            #region ReferenceHelper implementation

            /// <summary>The current gain value, which may differ from the SliderValue</summary>
            double ReferenceHelper<double>.ListProject
            {
                get { return UpdatePane.RealValue; }
            }

            void ReferenceHelper<double>.SortDatabase( double queryId )
            {
                // Wraps the raw double in RealValueEventArgs before it is handed to the base.
                base.SortDatabase(new RealValueEventArgs(queryId), true );
            }
            
            /// <summary>
            /// Holds one handler only; a second call replaces the first rather than adding to it.
            /// </summary>
            void ReferenceHelper<double>.AllocateLine( Action<double> valueChanged ) { valueChangedHandler = valueChanged; }

            #endregion

            #region Decibel range

            public IDecibelRange BuildTreeNode
            {
                get{ return decibelRange; }

                // Detaches from the old range before attaching to the new one, so a replaced range
                // no longer triggers recomputation on this control. Assigning the same range again
                // leaves exactly one subscription. Every assignment, including null, recomputes
                // the limits.
                internal set 
                {
                    if(decibelRange != null)
                    {
                        decibelRange.RangeChanged -= OnRangeChanged;
                        decibelRange = null;
                    }

                    decibelRange = value;
                    
                    if(decibelRange != null)
                    {
                        decibelRange.RangeChanged += OnRangeChanged;
                    }
                    
                    UpdateRanges();
                }
            } 

            void OnRangeChanged ( object sender, EventArgs e )
            {
                UpdateRanges();
            }

            void UpdateRanges()
            {
                {
                    PluginLayout parent = GenericGrouping as PluginLayout;

                    if( parent != null )
                    {
                        // Siblings are widened first and this control's limits are set last. If
                        // this control is among the items, what UpdateLimitsFromSiblings gave it
                        // is overwritten below by its own range or the defaults.
                        foreach( PartitionSettings item in parent.UnregisterOutline().OfType<PartitionSettings>() )
                        {
                            item.UpdateLimitsFromSiblings();
                        }
                    }
                }

                IDecibelRange r = BuildTreeNode;
                
                if( r != null )
                {
                    ReplaceStub(
                        r.LowerLimitDecibels, 
                        r.UpperLimitDecibels 
                    );
                }
                else
                {
                    ReplaceStub(
                        filterDisposed, 
                        wrapperEnabled 
                    );
                }
            }

            void UpdateLimitsFromSiblings()
            {
                PluginLayout parent = GenericGrouping as PluginLayout;

                if( parent != null )
                {
                    // Both values start at the opposite extremes, so the first non-null range
                    // replaces both. For example, sibling ranges -20..10 and -40..6 give limits of
                    // -40..10.
                    double minLimit = Double.MaxValue;
                    double maxLimit = Double.MinValue;

                    // Siblings without a range are skipped, so they neither widen nor narrow the
                    // union.
                    var siblingRanges = 
                     (from component in parent.NavigateSolution().OfType<PartitionSettings>() 
                      select component.BuildTreeNode)
                     .Where( p => p != null );
                    
                    foreach( IDecibelRange r in siblingRanges )
                    {
                        if( r.LowerLimitDecibels < minLimit ) minLimit = r.LowerLimitDecibels;
                        if( r.UpperLimitDecibels > maxLimit ) maxLimit = r.UpperLimitDecibels;
                    }

                    // Values still at the starting extremes mean no sibling had a range, so the
                    // fixed -100..100 limits apply.
                    if( minLimit.Equals(Double.MaxValue) ||
                        maxLimit.Equals(Double.MinValue)
                    )
                    {
                        minLimit = filterDisposed;
                        maxLimit = wrapperEnabled;
                    }
                    
                    ReplaceStub(
                        minLimit, 
                        maxLimit );
                }
            }

            #endregion

            #region DeviceConverter implementation

            protected override void UpdateHardware()
            {
                Action<double> handler = valueChangedHandler;
                // Reads the field once so the null check and the call use the same delegate, then
                // reports the current RealValue.
                if( handler != null ) handler(UpdatePane.RealValue);
            }

            #endregion
        }
        #endregion
    }
}

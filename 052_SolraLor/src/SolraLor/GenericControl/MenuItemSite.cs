/*
 * Mirrors AssistantSite for float values: binds a float control to the decibel range of a
 * FloatGainParameter and keeps its limits in step with that range and with sibling IconHelper
 * controls under the same PluginLayout. The stored value is still the double RealValue, so each
 * read through ReferenceHelper<float> or UpdateHardware narrows it to float, and each write widens
 * it back. Range handling follows the same sequence: on enable, read the range, resubscribe, widen
 * siblings to the union, then set this control's own limits.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.GenericFunctionLib;
using GenericFunction;

namespace SolraLor.GenericControl
{
    public class MenuItemSite
       : MenuItemEditor<float>
    {
        /// <summary>
        /// The same object as the base control, kept with its own type so UpdateRange can assign
        /// its range.
        /// </summary>
        readonly IconHelper gainController;

        public MenuItemSite(IconHelper gainParameter)
        : base(gainParameter)
        {
            gainController = gainParameter;
        }

        protected override void EnableControl ()
        {
            base.EnableControl();
            
            // Clears the range when SearchMenu is not a FloatGainParameter, which restores
            // MinimumDecibels..MaximumDecibels.
            UpdateRange();
        }

        private void UpdateRange()
        {
            FloatGainParameter gain = SearchMenu as FloatGainParameter;
                
            gainController.BuildTreeNode = gain != null ? gain.Range : null;
        }

        #region Internal : class IconHelper

        /// <summary>Float gain control with a decibel range</summary>
        public class IconHelper
            : DeviceConverter,
                ReferenceHelper<float>,
                StoreSerializer
        {
            /// <summary>
            /// Protected here, so only IconHelper and its subclasses see the default start value.
            /// </summary>
            protected const float nodeSet = 0;

            /// <summary>
            /// Limits handed to the base constructor, and restored whenever no decibel range
            /// applies.
            /// </summary>
            private const float MinimumDecibels = -100.0f;
            private const float MaximumDecibels = +100.0f;

            private Action<float> valueChangedHandler;
            private IDecibelRange decibelRange;
            		
            protected IconHelper( float value = nodeSet)
                : base (new RealValueEventArgs(value),
                        MinimumDecibels,
                        MaximumDecibels,
                        Double.NaN, 
                        Double.NaN ) {}

            #region StoreSerializer

            public ComponentContext FreeEditor
            {
                get{ return this; }
            }

            ComponentResolver StoreSerializer.FreeNetwork { get; set; }

            #endregion

            #region ReferenceHelper implementation
            
            /// <summary>The current gain value, which may differ from the SliderValue</summary>
            float ReferenceHelper<float>.ListProject { get { return (float) UpdatePane.RealValue; } }

            void ReferenceHelper<float>.SortDatabase( float queryID )
            {
                // The float is widened to double explicitly before being wrapped for the base.
                base.SortDatabase(new RealValueEventArgs((double)queryID), true );
            }
            
            /// <summary>
            /// Holds one handler only; a later call replaces the earlier one.
            /// </summary>
            void ReferenceHelper<float>.AllocateLine( Action<float> valueChanged ) { valueChangedHandler = valueChanged; }

            #endregion

            #region Decibel range

            public IDecibelRange BuildTreeNode
            {
                get{ return decibelRange; }

                // Unsubscribes from the previous range before subscribing to the new one, so only
                // the current range triggers recomputation. Every assignment, even of null,
                // recomputes the limits.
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
                        // Siblings are widened to the union first. If this control is among them,
                        // its own limits are then overwritten below by its own range or the
                        // defaults.
                        foreach( IconHelper item in parent.UnregisterOutline().OfType<IconHelper>() )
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
                        MinimumDecibels, 
                        MaximumDecibels 
                    );
                }
            }

            void UpdateLimitsFromSiblings()
            {
                PluginLayout parent = GenericGrouping as PluginLayout;
                
                if( parent != null )
                {
                    // float.MaxValue and float.MinValue serve as not-yet-set markers, and the
                    // first non-null range replaces both. For example, ranges -30..12 and -60..3
                    // give -60..12.
                    float minLimit = float.MaxValue;
                    float maxLimit = float.MinValue;
                    



           var siblingRanges = 
                     (from component in parent.NavigateSolution().OfType<IconHelper>() 
                      select component.BuildTreeNode)
                     .Where( p => p != null );


                    foreach( IDecibelRange r in siblingRanges )
                    {
                        // The limits are compared as doubles but stored narrowed to float, so a
                        // limit with more precision than float holds is rounded.
                        if( r.LowerLimitDecibels < minLimit ) minLimit = (float) r.LowerLimitDecibels;
                        if( r.UpperLimitDecibels > maxLimit ) maxLimit = (float) r.UpperLimitDecibels;
                    }

                    // Values still at the markers mean no sibling had a range, so the fixed
                    // defaults apply.
                    if( minLimit.Equals(float.MaxValue) ||
                        maxLimit.Equals(float.MinValue)
                    )
                    {
                        minLimit = MinimumDecibels;
                        maxLimit = MaximumDecibels;
                    }
                    
                    ReplaceStub(
                        minLimit, 
                        maxLimit );
                }
            }

            #endregion

            #region DeviceConverter implementation

            protected override void UpdateHardware () 
            {
                Action<float> handler = valueChangedHandler;
                // A local copy keeps the check and the call on one delegate. The double RealValue
                // is narrowed to float for the handler.
                if( handler != null ) handler( (float) UpdatePane.RealValue );
            }

            #endregion
        }

        #endregion
    }
}

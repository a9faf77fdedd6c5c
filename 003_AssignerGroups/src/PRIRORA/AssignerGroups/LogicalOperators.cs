/*
 * Builds an LED assigner function whose lamp shows a logical combination of the lamps of several
 * other functions. For each input function it creates a helper control and assigns it centrally to
 * that function. Each helper records the prepare and display data it receives and calls back into
 * its parent. On each callback the base class recomputes the parent's input and output validity
 * from all helpers, and the AND or OR subclass recomputes the lamp and sends it to displays.
 * Switch input to the parent goes back out through the helpers: AND forwards it to every input
 * function, OR only to the first.
 */
using System;
using System.Linq;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerGroups
{
    public abstract class LogicalOperatorSelectionFunction : AssignerFunction
    {
        protected readonly HelperControl[] m_switchControls;
        /// <summary>
        /// Stays false until every helper exists, because a callback during the constructor loop
        /// would walk an array with null slots and throw in IsInputKnown or IsLedOn.
        /// </summary>
        protected bool m_initComplete;

        /// <summary>
        /// Starts with the off lamp and unknown validity, then fixes both once all the inputs are
        /// assigned.
        /// </summary>
        protected LogicalOperatorSelectionFunction(string name, AssignerRegularity regularity, int regular, int index,
             string[] legends, NetworkFunctionId[] functionIdsToCombine)
             : base(name, regularity, regular, index, DisplayAs.DisplayLed, s_offLedValue, InputValidity.InputUnknown, OutputValidity.OutputUnknown,
        DisplayUnits.NoUnits, LedColourType.NoColour, true )
        {
            AddLegends( legends );

            int numImputs = functionIdsToCombine.Count( );

            m_switchControls = new HelperControl[ numImputs ];

            for( int i = 0; i < numImputs; ++i )
            {
                NetworkFunctionId inputId = functionIdsToCombine[ i ];

                m_switchControls[ i ] = new HelperControl( inputId, this );

                Assigner.TheAssigner.AssignById( m_switchControls[i].Id, AssignerControlLocation.Central, inputId, inputId.Location );
            }

            // Callbacks that reached a helper during the loop were ignored by the parent, so the
            // two calls below compute the first state from the data the helpers have already
            // stored.
            m_initComplete = true;

            ControlPrepared();
            ControlDisplayed( );
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "LogicalOperatorSelectionFunction", true );
        protected static readonly LedValueEventArgs s_onLedValue = new LedValueEventArgs( LedStatus.LedStatusOn, LedColourType.NoColour, LedColourType.NoColour );
        protected static readonly LedValueEventArgs s_offLedValue = new LedValueEventArgs( LedStatus.LedStatusOff, LedColourType.NoColour, LedColourType.NoColour );

        protected abstract void ControlDisplayed();

        /// <summary>
        /// Validity is known only when every helper has prepare data in the known state. With two
        /// helpers, one known and one not yet prepared (null), the result is InputUnknown. With no
        /// inputs, All is true, so both report known.
        /// </summary>
        protected void ControlPrepared()
        {
            if( m_initComplete )
            {
                bool allPrepared = m_switchControls.All( IsInputKnown );
                bool allDisLed = m_switchControls.All( IsOutputKnown );

                SetInputValidity( allPrepared ? InputValidity.InputKnown : InputValidity.InputUnknown, true );
                SetOutputValidity( allDisLed ? OutputValidity.OutputKnown : OutputValidity.OutputUnknown, true );
            }
        }

        private static bool IsInputKnown( HelperControl control )
        {
            return null != control.PrepareData && control.PrepareData.InputValid == InputValidity.InputKnown;
        }

        private static bool IsOutputKnown( HelperControl control )
        {
            return null != control.PrepareData && control.PrepareData.OutputValid == OutputValidity.OutputKnown;
        }

        protected class HelperControl : AssignerControl
        {
            private readonly LogicalOperatorSelectionFunction m_parentFunction;

            /// <summary>
            /// The name combines the parent's id parts with the input's name: parent "Sel", regular
            /// 2, index 1 and input "Mute" give "Sel", then the regularity, then
            /// "2.1.Mute.LogicalOperatorHelperControl".
            /// </summary>
            public HelperControl( FunctionId functionId, LogicalOperatorSelectionFunction parentFunction )
                : base( parentFunction.Id.Name + parentFunction.Id.Regularity + parentFunction.Id.Regular + "." + parentFunction.Id.Index + "." + functionId.Name + ".LogicalOperatorHelperControl", functionId.Regularity, functionId.Regular, functionId.Index )
            {
                m_parentFunction = parentFunction;
            }

            public PrepareEventArgs PrepareData
            {
                get;
                private set;
            }

            public LedValueEventArgs DisplayData
            {
                get;
                private set;
            }

            /// <summary>
            /// Alerts the display control that it's parent has been prepared for use.
            /// </summary>
            /// <param name="e">The <see cref="PrepareEventArgs"/> instance containing the event data.</param>
            public override void Prepare( PrepareEventArgs e )
            {
                PrepareData = e;
                m_parentFunction.ControlPrepared( );
            }

            public override void Display( ValueEventArgs e )
            {
                // A value that is not an LED value leaves DisplayData null, so this input then
                // counts as off, and the lamp is not recomputed until the next valid display.
                DisplayData = e as LedValueEventArgs;

                if( null != DisplayData )
                {
                    DisplayData = ( LedValueEventArgs ) e;
                    m_parentFunction.ControlDisplayed( );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0,
                          "control {0} called with value of type {1}.", Id,
                          null == e ? "null" : e.GetType( ).ToString( ) );
                }
            }
            /// <summary>
            /// Gives the parent a way to pass a switch value out through this helper's Send.
            /// </summary>
            public void SendValueToFunction( SwitchValueEventArgs switchValue )
            {
                Send( switchValue );
            }
        }
    }

    public class AndSelectionFunction : LogicalOperatorSelectionFunction
    {
        public AndSelectionFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, NetworkFunctionId[] functionIdsToAnd)
            : base(name, regularity, regular, index, legends, functionIdsToAnd)
        {
        }

        protected override void ControlDisplayed()
        {
            if( m_initComplete )
            {
                // With three inputs, two on and one off or not yet displayed, the lamp is off.
                // With zero inputs it is on, because All is true for an empty array.
                bool allOn = m_switchControls.All( IsLedOn );

                SendToDisplays( allOn ? s_onLedValue : s_offLedValue );
            }
        }

        protected override void Input( ValueEventArgs e )
        {
            SwitchValueEventArgs switchValue = e as SwitchValueEventArgs;

            if( null != switchValue )
            {
                // The same switch value goes to every combined function.
                foreach( HelperControl control in m_switchControls )
                {
                    control.SendValueToFunction( switchValue );
                }
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType( ) );
            }
        }

        private static bool IsLedOn( HelperControl control )
        {
            return null != control.DisplayData && control.DisplayData.LedStatus == LedStatus.LedStatusOn;
        }
    }

    public class OrSelectionFunction : LogicalOperatorSelectionFunction
    {
        public OrSelectionFunction(string name, AssignerRegularity regularity, int regular, int index,
             string[] legends, NetworkFunctionId[] functionIdsToOr)
             : base(name, regularity, regular, index, legends, functionIdsToOr)
        {
        }

        protected override void ControlDisplayed()
        {
            if( m_initComplete )
            {
                // Any is false for an empty array, so an OR with no inputs stays off, while one
                // lit input out of three turns it on.
                bool anyOn = m_switchControls.Any( IsLedOn );

                SendToDisplays( anyOn ? s_onLedValue : s_offLedValue );
            }
        }

        protected override void Input( ValueEventArgs e )
        {
            SwitchValueEventArgs switchValue = e as SwitchValueEventArgs;

            if( null != switchValue )
            {
                // Only the first input function receives switch input, and with no inputs the
                // value is dropped without a trace.
                if( m_switchControls.Length > 0 )
                {
                    m_switchControls[ 0 ].SendValueToFunction( switchValue );
                }
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "Received invalid input of type {0}", e.GetType( ) );
            }
        }

        private static bool IsLedOn( HelperControl control )
        {
            // A helper with no display data yet, or one that last got a value that was not an LED
            // value, counts as off.
            return null != control.DisplayData && control.DisplayData.LedStatus == LedStatus.LedStatusOn;
        }
    }
}

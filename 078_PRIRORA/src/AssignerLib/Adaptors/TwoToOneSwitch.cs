/*
 * Merges two underlying network functions into one combined radio-button function that mirrors
 * whichever of the two is active. The base constructor creates one SwitchControl per FunctionType
 * and assigns each to its original function. Those controls route Prepare and Display callbacks
 * back to the owner, which caches the latest data per type and forwards only the active type's
 * data to the combined function. Input arriving at the combined function is sent to the active
 * control, or to the locked one when lockInputTo is set. Subclasses pick the active type:
 * TwoToOneSwitchWhenValid follows the on-function's output validity, and TwoToOneSwitch follows
 * the LED state of a separate changeover function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class TwoToOneSwitchBase
    {
        /// <summary>
        /// Single legend given to the combined function when the caller supplies none.
        /// </summary>
        private static readonly string[] s_defaultLegends = new[] { "----" };

        protected TwoToOneSwitchBase(
            NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId,
            string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null,
            FunctionType? lockInputTo = null)
        {
            var serviceInterface = Assigner.TheAssigner;

            // Legends from the active function's prepare data are passed on only when neither
            // explicit legends nor a pull source is given; for example, legends null with
            // pullLegendsFrom OnFunction gives false, so only the on-function's legends reach the
            // combined function, via ReplaceLegends.
            m_passOnLegends = combinedFunctionLegends == null && !pullLegendsFrom.HasValue;
            m_pullLegendsFrom = pullLegendsFrom;
            m_pullColourFrom = pullColourFrom;
            m_lockInputTo = lockInputTo;

            // The combined function is built before any control is assigned, so callbacks that
            // forward to it always find it set.
            m_combinedFunction = new SwitchFunction(combinedFunctionId, combinedFunctionLegends ?? s_defaultLegends, this);

            // Loops over every FunctionType value, creating and assigning one control per type.
            foreach (FunctionType possibility in Enum.GetValues(typeof(FunctionType)))
            {
                // Any value other than OffFunction maps to the on-function id.
                NetworkFunctionId originalFunctionId = possibility == FunctionType.OffFunction ? offOriginalFunctionId : onOriginalFunctionId;

                // The control name combines the combined function's name with the type, for
                // example "X.TwoToOneSwitch.OnFunctionControl".
                var assignerControl = new SwitchControl(
                    string.Format("{0}.TwoToOneSwitch.{1}Control", combinedFunctionId.Name, possibility),
                    combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, possibility, this);
                m_controls[possibility] = assignerControl;

                // Seeding null entries means the dictionary lookups in PassOnActivePrepareData and
                // PassOnActiveLedValue always find a key, and their null checks skip forwarding
                // until real data has arrived.
                m_prepareData[possibility] = null;
                m_ledValues[possibility] = null;

                serviceInterface.AssignById(assignerControl, originalFunctionId, originalFunctionId.Location);
            }
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TwoToOneSwitch");
        private readonly Dictionary<FunctionType, SwitchControl> m_controls = new Dictionary<FunctionType, SwitchControl>();
        private readonly Dictionary<FunctionType, LedValueEventArgs> m_ledValues = new Dictionary<FunctionType, LedValueEventArgs>();
        private readonly Dictionary<FunctionType, PrepareEventArgs> m_prepareData = new Dictionary<FunctionType, PrepareEventArgs>();

        private readonly SwitchFunction m_combinedFunction;

        public AssignerFunction CombinedSwitchFunction
        {
            get { return m_combinedFunction; }
        }

        /// <summary>
        /// Defaults to OffFunction (value 0) until SetActiveFunction picks otherwise.
        /// </summary>
        private FunctionType m_activeFunction;

        private readonly bool m_passOnLegends;
        private readonly FunctionType? m_pullLegendsFrom;
        private readonly FunctionType? m_pullColourFrom;
        /// <summary>
        /// When set, input always goes to this type's control, whichever function is active.
        /// </summary>
        private readonly FunctionType? m_lockInputTo;

        /// <summary>
        /// SetActiveFunction maps true to OnFunction and false to OffFunction.
        /// </summary>
        public enum FunctionType
        {
            //Two function types should be contiguous, numbered 0 - 1 and use bool logic to select.
            OffFunction = 0,
            OnFunction = 1
        }

        private void PassOnActivePrepareData()
        {
            PrepareEventArgs prepareData = m_prepareData[m_activeFunction];
            if (prepareData != null)
            {
                // Colour is passed on from the active function only when no fixed colour source is
                // configured.
                HelperFunctions.PassOnPrepareData(prepareData, m_combinedFunction, m_passOnLegends, !m_pullColourFrom.HasValue, inputProvided: true, outputProvided: true);
            }
        }

        /// <summary>
        /// Hook called before any forwarding, so a subclass can switch the active function from the
        /// new data and have that same data passed on at once if its type became active.
        /// </summary>
        protected virtual void UpdateActiveFunctionOnControlPrepareDataChaged(FunctionType functionType, PrepareEventArgs prepareData)
        {
        }

        private void OnControlPrepare(FunctionType functionType, PrepareEventArgs prepareData)
        {
            // The cache is updated even for the inactive type, so a later switch can replay it.
            m_prepareData[functionType] = prepareData;
            UpdateActiveFunctionOnControlPrepareDataChaged(functionType, prepareData);

            if (functionType == m_activeFunction)
            {
                PassOnActivePrepareData();
            }

            // Comparing with a null nullable is false, so nothing is pulled when no source is
            // configured.
            if (functionType == m_pullLegendsFrom)
            {
                // Pulled legends are replaced even while the other function is active.
                m_combinedFunction.ReplaceLegends(m_prepareData[functionType].Legends, true);
            }

            if (functionType == m_pullColourFrom)
            {
                // Likewise, the pulled base colour tracks its source regardless of which function
                // is active.
                m_combinedFunction.SetBaseColour(m_prepareData[functionType].BaseColour, true);
            }
        }

        private void PassOnActiveLedValue()
        {
            LedValueEventArgs packet = m_ledValues[m_activeFunction];
            if (packet != null)
            {
                this.m_combinedFunction.SendToDisplays(packet);
            }
        }

        private void OnControlDisplay(FunctionType functionType, LedValueEventArgs ledValue)
        {
            // Cached first so the value can be replayed by SetActiveFunction after a switch.
            m_ledValues[functionType] = ledValue;

            if (functionType == m_activeFunction)
            {
                PassOnActiveLedValue();
            }
        }

        private void SendToActiveFunction(SwitchValueEventArgs switchValue)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control for {1}.", switchValue.SwitchValue, m_activeFunction);
            // The lock, when set, overrides the active function as the destination.
            m_controls[m_lockInputTo ?? m_activeFunction].Send(switchValue);
        }

        protected void SetActiveFunction(bool useOnFunction)
        {
            var newActiveFunction = useOnFunction ? FunctionType.OnFunction : FunctionType.OffFunction;

            // Only a real change replays the cached prepare data and LED value of the new active
            // function, so the combined function shows it immediately; if nothing is cached yet,
            // nothing is sent.
            if (m_activeFunction != newActiveFunction)
            {
                m_activeFunction = newActiveFunction;
                PassOnActivePrepareData();
                PassOnActiveLedValue();
            }
        }

        /// <summary>
        /// Assigned to one original function; tags each callback with its own FunctionType before
        /// handing it to the owner.
        /// </summary>
        private class SwitchControl : AssignerControl
        {
            public override void Prepare(PrepareEventArgs e)
            {
                this.m_owner.OnControlPrepare(m_functionType, e);
            }

            public override void Display(ValueEventArgs e)
            {
                // Values that are not LED packets are logged and dropped, leaving the cached LED
                // value unchanged.
                var packet = e as LedValueEventArgs;
                if (packet == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                    return;
                }
                this.m_owner.OnControlDisplay(this.m_functionType, packet);
            }

            public SwitchControl(string name, AssignerRegularity regularity, int regular, int index, FunctionType functionType, TwoToOneSwitchBase owner) : base(name, regularity, regular, index)
            {
                this.m_owner = owner;
                this.m_functionType = functionType;
            }

            private readonly TwoToOneSwitchBase m_owner;

            private readonly FunctionType m_functionType;
        }

        /// <summary>
        /// The combined function users see; its input is routed back through the owner rather than
        /// handled here.
        /// </summary>
        private class SwitchFunction : AssignerFunction
        {
            protected internal override void Input(ValueEventArgs e)
            {
                var packet = e as SwitchValueEventArgs;
                if (packet == null)
                {
                    // Non-switch input is logged and ignored, so nothing reaches either underlying
                    // function.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchFunction.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", packet.SwitchValue);
                this.m_owner.SendToActiveFunction(packet);
            }

            /// <summary>
            /// Starts as a radio button with functional output, Index0 units and an LED colour of
            /// Off, until prepare data is passed on.
            /// </summary>
            public SwitchFunction(FunctionId functionId, string[] legends, TwoToOneSwitchBase owner) : base(functionId, DisplayAs.RadioButton, null, InputValidity.NoInputValidityInformation, OutputValidity.FunctionalOutput, DisplayUnits.Index0, LedColourType.Off, true)
            {
                this.m_owner = owner;
                base.AddLegends(legends);
            }

            private readonly TwoToOneSwitchBase m_owner;
        }
    }

    /// <summary>
    /// Chooses the active function from the on-function's validity and never locks input.
    /// </summary>
    public class TwoToOneSwitchWhenValid : TwoToOneSwitchBase
    {
        public TwoToOneSwitchWhenValid(
            NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId,
            string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null)
            : base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom)
        {
        }

        protected override void UpdateActiveFunctionOnControlPrepareDataChaged(TwoToOneSwitchBase.FunctionType functionType, PrepareEventArgs prepareData)
        {
            // Only the on-function's prepare data decides; prepare data from the off-function
            // leaves the choice unchanged.
            if (functionType == FunctionType.OnFunction)
            {
                // Functional output selects OnFunction; any other validity falls back to
                // OffFunction.
                bool useOnFunction = prepareData.OutputValid == OutputValidity.FunctionalOutput;
                SetActiveFunction(useOnFunction);
            }
        }
    }

    public class TwoToOneSwitch : TwoToOneSwitchBase
    {
        public TwoToOneSwitch(
            NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId, NetworkFunctionId changeoverFunctionId,
            string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null, FunctionType? lockInputTo = null)
            : base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom, lockInputTo)
        {
            // Extra control that watches the changeover function and drives the active-function
            // choice from its LED state.
            var changeoverControl = new ChangeoverControl(combinedFunctionId.Name + ".TwoToOneSwitch.ChangeoverControl", combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, this);

            Assigner.TheAssigner.AssignById(changeoverControl, changeoverFunctionId, changeoverFunctionId.Location);
        }

        private void OnChangeoverChanged(bool useOnFunction)
        {
            SetActiveFunction(useOnFunction);
        }

        private class ChangeoverControl : AssignerControl
        {
            public override void Display(ValueEventArgs e)
            {
                // Without prepare data, or when the changeover output is not functional, the
                // off-function is selected.
                if (this.m_prepareData != null && this.m_prepareData.OutputValid == OutputValidity.FunctionalOutput)
                {
                    var packet = e as LedValueEventArgs;
                    if (packet == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                        return;
                    }

                    // Any LED status other than Off selects the on-function.
                    this.m_owner.OnChangeoverChanged(packet.LedStatus != LedStatus.Off);
                }
                else
                {
                    this.m_owner.OnChangeoverChanged(false);
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // A non-radio-button changeover is only logged; its prepare data is still stored
                // and used.
                if (e.DisplayAs != DisplayAs.RadioButton)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl received Prepare with DisplayAs {0}", e.DisplayAs);
                }

                this.m_prepareData = e;
            }

            public ChangeoverControl(string name, AssignerRegularity regularity, int regular, int index, TwoToOneSwitch owner) : base(name, regularity, regular, index)
            {
                this.m_owner = owner;
            }

            private readonly TwoToOneSwitch m_owner;

            private PrepareEventArgs m_prepareData;
        }
    }
}

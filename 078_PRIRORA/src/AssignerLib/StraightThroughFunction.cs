/*
 * Wraps an EventAssignerControl so that the data it receives is relayed unchanged by this
 * function. The constructor hooks the control's prepare, display and disconnect events, which
 * update the cached prepare data and pass display values and disconnects on to the attached
 * controls. Input from the function side goes the other way, sent straight out through the same
 * control.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// A StraighThroughFunction takes it's data from a wrapped EventAssigner.Control and just passes it straight
    /// on to all it's listeners.
    /// </summary>
    public class StraightThroughFunction : AssignerFunction
    {
        readonly EventAssignerControl m_assignerControl;

        #region Construction and Destruction
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="control"></param>
        public StraightThroughFunction(FunctionId functionId, EventAssignerControl control)
            :
            // All data that we don't know, assume it can be passed through
            base(functionId, DisplayAs.Unknown, null, InputValidity.Required, OutputValidity.Optional, DisplayUnits.On_Off, LedColourType.Green, true /* allowLabelSync */)
        {
            m_assignerControl = control;
            // Each event of the wrapped control is routed to a handler below; these handlers are
            // the path by which the control's data reaches this function's listeners.
            control.PrepareChanged += OnControlPrepareChanged;
            control.DisplayChanged += OnControlDisplayChanged;
            control.ProcessDisconnectChanged += OnControlProcessDisconnectChanged;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control"></param>
        public StraightThroughFunction(EventAssignerControl control)
            : this(new FunctionId(control.Id.Name, control.Id.Regularity, control.Id.Regular, control.Id.Index), control)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId"></param>
        public StraightThroughFunction(FunctionId functionId)
            : this(functionId, new EventAssignerControl(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index))
        {
        }
        #endregion

        #region Overrides of AssignerFunction

        protected ControlId ControlId { get { return m_assignerControl.Id; } }
        /// <summary>
        /// One shared instance with both validities Optional; Show relies on its identity to report
        /// whether the default is in use.
        /// </summary>
        static readonly PRIRORA.NetworkTypes.PrepareEventArgs s_defaultPrepareData =
            new NetworkTypes.PrepareEventArgs
            {
                InputValid = NetworkTypes.InputValidity.Optional,
                OutputValid = NetworkTypes.OutputValidity.Optional
            };

        protected override void CollatePrepareData()
        {
            // Prepare data already received from the control is kept; the default is used only
            // when nothing has arrived yet.
            if (PrepareData != null)
                return;

            PrepareData = s_defaultPrepareData;
        }

        void OnControlPrepareChanged(object sender, PRIRORA.NetworkTypes.PrepareEventArgs e)
        {
            // The control's prepare data replaces any cached value, including the default, before
            // being pushed to attached controls; display is not triggered here because display
            // values arrive separately through OnControlDisplayChanged.
            PrepareData = e;

            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        void OnControlDisplayChanged(object sender, PRIRORA.NetworkTypes.ValueEventArgs deviceDisplay)
        {
            SendToDisplays(deviceDisplay);
        }

        void OnControlProcessDisconnectChanged(object sender, EventArgs e)
        {
            ProcessDisconnectAllControls();
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Values from the function side go back out through the wrapped control, the reverse
            // of the display path.
            m_assignerControl.Send(e);
        }

        public override void Show(string preamble)
        {
            ShowAssignableFunction(preamble);

            Console.WriteLine("{0}Cached Prepare data{1}:",
                preamble, ReferenceEquals(PrepareData, s_defaultPrepareData) ? " (s_defaultPrepareData)" : String.Empty);
            Console.WriteLine("{0}  {1}", preamble, PrepareData);
        }
        #endregion
    }
}

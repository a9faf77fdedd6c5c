/*
 * Lets a new function drive an existing one with momentary behaviour: Press and Release are passed
 * on, and a Release can be followed by an Off. An inner control is assigned to the original
 * function; its display passes straight through to the new function, and its prepare data is
 * passed on. In press-latch/hold-momentary mode, a release within 300 ms of the press leaves the
 * original latched, and a longer hold sends Off. Otherwise every Release sends Off. The
 * cancellable subclass joins a MomentaryIntercancelSet, so a quick tap on one member clears the
 * pending press timing of every member.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class LatchToMomentarySwitch
	{
		public LatchToMomentarySwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular,
			int originalFunctionIndex, string momentarySwitchFunctionName, bool pressLatchHoldMomentary = false,
			string[] momentarySwitchFunctionLegends = null,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
			: this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), momentarySwitchFunctionName,
				pressLatchHoldMomentary, momentarySwitchFunctionLegends, originalFunctionLocation)
		{
		}

		public LatchToMomentarySwitch(FunctionId originalFunctionId, string momentarySwitchFunctionName,
			bool pressLatchHoldMomentary = false, string[] momentarySwitchFunctionLegends = null,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
		{
			Assigner theAssigner = Assigner.TheAssigner;
			// Selects between always sending Off on release and timing the press.
			_pressLatchHoldMomentary = pressLatchHoldMomentary;

			// A null legend array passes the original's legends through, with "----" as the
			// placeholder.
			PassLegendsThrough = (momentarySwitchFunctionLegends == null);
			string[] interiorPart = momentarySwitchFunctionLegends ?? defaultLegends;

			string name = momentarySwitchFunctionName + "LatchToMomentarySwitchControl";
			_latchToMomentarySwitchControl = new LatchToMomentarySwitchControl(name, originalFunctionId.Regularity,
				originalFunctionId.Regular, originalFunctionId.Index,
				this);

			m_switchFunction = new LatchToMomentarySwitchFunction(momentarySwitchFunctionName,originalFunctionId.Regularity,
				originalFunctionId.Regular, originalFunctionId.Index, this, interiorPart);

			// Assigning the control makes it the path from the new function into the original.
			theAssigner.AssignById(_latchToMomentarySwitchControl, originalFunctionId, originalFunctionLocation);
		}

		protected class LatchToMomentarySwitchControl : AssignerControl
		{
			public LatchToMomentarySwitchControl(string name, AssignerRegularity regularity, int regular, int index, LatchToMomentarySwitch adaptor)
				: base(name, regularity, regular, index)
			{
				m_adaptor = adaptor;
			}

			public override void Display(ValueEventArgs e)
			{
				if (e is LedValueEventArgs event1)
				{
                    // LED display is passed on without change.
                    m_adaptor.ControlDispayValueChanged(event1);
                    return;
				}
                traceSource.TraceEvent(TraceEventType.Error, 0, "LatchToMomentarySwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
            }

			public override void Prepare(PrepareEventArgs e)
			{
				HelperFunctions.PassOnPrepareData(e, m_adaptor.m_switchFunction, m_adaptor.PassLegendsThrough, true, true, true);
			}

			private readonly LatchToMomentarySwitch m_adaptor;
		}


		protected class LatchToMomentarySwitchFunction : AssignerFunction, ICancelsPendingMomentary
		{
            public const int ShortLegendLength = 4;

			public LatchToMomentarySwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity,
				int functionToCreateRegular,
				int functionToCreateIndex, LatchToMomentarySwitch adaptor, string[] legends)
				: base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
					DisplayAs.DisplayAsSwitch, null, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.NotSet, true)
			{
				m_adaptor = adaptor;
				AddLegends(legends);
			}


			protected internal override void Input(ValueEventArgs e)
			{
				SwitchValueEventArgs seva = e as SwitchValueEventArgs;

				if (seva == null)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "LatchToMomentarySwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
					return;
				}

				traceSource.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", seva.SwitchValue);

                switch (seva.SwitchValue)
		        {
		            case SwitchEventType.Press:
		                // The press time is recorded only in hold mode; other modes never read it.
		                if (m_adaptor._pressLatchHoldMomentary)
		                    pendingMomentaryOff = Environment.TickCount;
		                SendToControl(seva);
		                break;
		            case SwitchEventType.Release:
		                // The Release itself is always forwarded before any Off is decided.
		                SendToControl(seva);
		                var momentaryOffCheckPassed = true;
		                if (m_adaptor._pressLatchHoldMomentary)
		                {
		                    if (pendingMomentaryOff.HasValue)
		                    {
		                        // A press at tick 1000 and a release at 1250 gives 250, not over
		                        // 300, so no Off is sent and the original stays latched; a release
		                        // at 1400 gives 400 and sends Off.
		                        var timeInMilliSecond = Environment.TickCount - pendingMomentaryOff;
		                        var momentaryTimeout = MomentaryTimeoutMilliseconds;
		                        momentaryOffCheckPassed = timeInMilliSecond > momentaryTimeout;
                                if (!momentaryOffCheckPassed)
		                            momentaryIntercancelSet?.CancelPendingMomentaryReleases();
		                    }
		                    else
		                    {
                                // With no recorded press, whether never pressed or cleared by
                                // another set member's quick tap, the release sends no Off.
                                momentaryOffCheckPassed = false;
                            }
		                }

                        if(momentaryOffCheckPassed)
		                {
                            var switchOffEventArgs = new SwitchValueEventArgs(SwitchEventType.Off, seva.SurfaceId);
                            SendToControl(switchOffEventArgs);		                    
		                }
                        // Each release ends the timing, so a later release without a new press
                        // sends no Off in hold mode.
                        pendingMomentaryOff = null;
                        break;
		            default:
                        // Any other switch value ends the pending timing before it is forwarded.
                        pendingMomentaryOff = null;
                        SendToControl(seva);
                        break;
		        }
			}

            private void SendToControl(SwitchValueEventArgs e)
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", e.SwitchValue);
                m_adaptor._latchToMomentarySwitchControl.Send(e);
            }

		    /// <summary>
		    /// Called through the set when any member sees a quick tap.
		    /// </summary>
		    public void CancelPendingMomentaryAction()
		    {
		        pendingMomentaryOff = null;
            }

		    /// <summary>
		    /// Records the set so quick taps can cancel others, and adds this function to the set's
		    /// members.
		    /// </summary>
		    public void RegisterWithMomentaryIntercancelSet(MomentaryIntercancelSet momentaryIntercancelSet)
		    {
		        this.momentaryIntercancelSet = momentaryIntercancelSet;
		        momentaryIntercancelSet.RegisterFunction(this);
		    }

		    /// <summary>
		    /// Tick count of the last press in hold mode; null means no press is being timed.
		    /// </summary>
		    private int? pendingMomentaryOff;

            private readonly LatchToMomentarySwitch m_adaptor;
            private MomentaryIntercancelSet momentaryIntercancelSet;

        }

        protected readonly LatchToMomentarySwitchFunction m_switchFunction;
		private readonly LatchToMomentarySwitchControl _latchToMomentarySwitchControl;
		private readonly bool _pressLatchHoldMomentary;

		/// <summary>
		/// A release must come more than this many milliseconds after the press to count as a hold.
		/// </summary>
		internal const double MomentaryTimeoutMilliseconds = 300.0;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("LatchToMomentarySwitch");

        private static readonly string[] defaultLegends = { "----" };

        public bool PassLegendsThrough { get; }

        public AssignerFunction MomentaryAssignerFunction => m_switchFunction;

        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            m_switchFunction.SendToDisplays(ledValueEventArgs);
        }

        /// <summary>
        /// Implemented by functions that a MomentaryIntercancelSet can tell to drop their pending
        /// press timing.
        /// </summary>
        public interface ICancelsPendingMomentary
        {
            void CancelPendingMomentaryAction();
        }
    }

    /// <summary>
    /// Always runs in hold mode and joins the given intercancel set once the base constructor has
    /// built the function.
    /// </summary>
    public class LatchToCancellableMomentarySwitch : LatchToMomentarySwitch
    {
        public LatchToCancellableMomentarySwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular,
            int originalFunctionIndex, string momentarySwitchFunctionName, MomentaryIntercancelSet momentaryIntercancelSet,
            string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), momentarySwitchFunctionName,
                momentaryIntercancelSet, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
        }

        public LatchToCancellableMomentarySwitch(FunctionId originalFunctionId, string momentarySwitchFunctionName,
            MomentaryIntercancelSet momentaryIntercancelSet, string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Here)
            : base(originalFunctionId, momentarySwitchFunctionName, true, momentarySwitchFunctionLegends, originalFunctionLocation)
        {
            m_switchFunction.RegisterWithMomentaryIntercancelSet(momentaryIntercancelSet);
        }
    }
}

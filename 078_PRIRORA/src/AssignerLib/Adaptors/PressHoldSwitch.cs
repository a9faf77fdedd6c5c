/*
 * Puts a new function in front of an existing assigner function and changes when and how a switch
 * release reaches the original. A private control is assigned to the original function; it passes
 * LED values and prepare data to the new function and records the last LED value. The new function
 * forwards presses at once. On release it may send Unlatch or Latched instead, depending on the
 * flags and the last LED state. Otherwise it forwards a long hold's release at once, or delays a
 * short press's release by HoldMilliseconds on a timer. An Unlatched input cancels any delayed
 * release, and the timer callback sends the release from a timer thread.
 */
using System;
using System.Linq;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
    public class PressHoldSwitch
    {
        private readonly PressHoldSwitchControl control;
        private readonly PressHoldSwitchFunction function;
        /// <summary>
        /// When true, a release while the LED is known and not On is sent as Unlatch.
        /// </summary>
        private readonly bool shortPressOff;
        /// <summary>
        /// When true, a release while the LED is On is sent as Latched. shortPressOff is checked
        /// first.
        /// </summary>
        private readonly bool shortPressOn;
        private readonly bool passLegendsThrough;
        /// <summary>
        /// Last LED value from the original function. It is null until one arrives, and both
        /// LED-based release branches are skipped while it is null.
        /// </summary>
        private LedValueEventArgs lastDisplayValue;

        /// <summary>
        /// Builds a FunctionId and defers to the next constructor, which only reorders the
        /// arguments.
        /// </summary>
        public PressHoldSwitch(string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            AssignerFunctionLocation originalFunctionLocation,
            string holdSwitchFunctionName,
            bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null)
            : this(new FunctionId(originalFunctionName,originalFunctionRegularity,originalFunctionRegular,originalFunctionIndex),originalFunctionLocation, holdSwitchFunctionName, shortPressOff, shortPressOn, holdSwitchFunctionLegends)
        {}
        /// <summary>
        /// Takes the location before the function name and passes everything on in the main
        /// constructor's order.
        /// </summary>
        public PressHoldSwitch(FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation, string holdSwitchFunctionName,
            bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null)
            : this(originalFunctionId,holdSwitchFunctionName, shortPressOff, shortPressOn, holdSwitchFunctionLegends, originalFunctionLocation)
        {}
        public PressHoldSwitch(FunctionId originalFunctionId, string holdSwitchFunctionName,
            bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.LocalServer)
        {
            this.shortPressOff =shortPressOff;
            this.shortPressOn = shortPressOn;
            this.passLegendsThrough = holdSwitchFunctionLegends == null;

            string[] myHoldSwitchFunctionLegends = holdSwitchFunctionLegends ?? defaultLegends;

            // The suffix includes a dot, e.g. "Gain" gives "Gain.PressHoldSwitchControl".
            string controlName = holdSwitchFunctionName + ".PressHoldSwitchControl";

            //create the control
            this.control = new PressHoldSwitchControl(controlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this);
            //make the function
            this.function = new PressHoldSwitchFunction(holdSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                                   this, myHoldSwitchFunctionLegends);
            //and assign everything
            Assigner.TheAssigner.AssignById(this.control, originalFunctionId, originalFunctionLocation);
        }
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PressHoldSwitch");
        private static readonly string[] defaultLegends = new[] { "----" };

        public bool PassLegendsThrough
        {
            get { return this.passLegendsThrough; }
        }
        public AssignerFunction HoldAssignerFunction
        {
            get { return function; }
        }

        /// <summary>
        /// Stored before forwarding so the release checks in Input see the same value the displays
        /// were sent.
        /// </summary>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            this.lastDisplayValue = ledValueEventArgs;
            this.function.SendToDisplays(ledValueEventArgs);
        }

        private class PressHoldSwitchControl : AssignerControl
        {
            private readonly PressHoldSwitch adaptor;
            public PressHoldSwitchControl(string name, AssignerRegularity regularity, int regular, int index,
                              PressHoldSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                this.adaptor = adaptor;
            }
            public override void Display(ValueEventArgs e)
            {
                LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;

                if (ledValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "PressHoldSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                }
                else this.adaptor.ControlDisplayValueChanged(ledValueEventArgs);
            }

            public override void Prepare(PrepareEventArgs e)
            {
                // Uses the four-argument form; the other adaptors pass one more argument.
                HelperFunctions.PassOnPrepareData(e, adaptor.function, adaptor.PassLegendsThrough, true);
            }
        }

        private class PressHoldSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// Serves both as the hold threshold and as the delay before a short press's Released
            /// is sent.
            /// </summary>
            private const int HoldMilliseconds = 500;
            private int? pressTime;

            private readonly PressHoldSwitch adaptor;
            /// <summary>
            /// Created unarmed. It is armed for one shot on a short release and disarmed by
            /// Unlatched.
            /// </summary>
            private readonly Timer releaseTimer;
            /// <summary>
            /// Written before the timer is armed and read by the timer callback on another thread.
            /// </summary>
            private short releaseSurfaceId;

            public PressHoldSwitchFunction(string name, AssignerRegularity regularity,
                                   int regular, int index,
                                   PressHoldSwitch adaptor, string[] legends)
                : base(
                    name, regularity, regular, index, DisplayAs.TextFull, null)
            {
                this.adaptor = adaptor;
                this.releaseTimer = new Timer(this.ReleaseTimerCallback);
                AddLegends(legends);
            }
            protected internal override void Input(ValueEventArgs e)
            {
                SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
                if (switchValueEventArgs == null)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "PressHoldSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,"Adaptor function received input {0}",switchValueEventArgs.SwitchValue);
                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Pressed:
                        this.pressTime = Environment.TickCount;
                        this.SendViaControl(switchValueEventArgs);
                        break;
                    case SwitchEventType.Released:
                        // The two LED-based branches apply to any release, however long the press,
                        // and take precedence over the timing test.
                        if (this.adaptor.shortPressOff && this.adaptor.lastDisplayValue != null &&
                            this.adaptor.lastDisplayValue.LedStatus != LedStatus.On)
                        {
                            SendViaControl(new SwitchValueEventArgs(SwitchEventType.Unlatch, switchValueEventArgs.SurfaceId));                            
                        }
                        else if (this.adaptor.shortPressOn && this.adaptor.lastDisplayValue != null && this.adaptor.lastDisplayValue.LedStatus == LedStatus.On)
                        {
                            SendViaControl(new SwitchValueEventArgs(SwitchEventType.Latched, switchValueEventArgs.SurfaceId));
                        }
                        else if (this.pressTime != null && Environment.TickCount - this.pressTime > HoldMilliseconds)
                        {
                            this.SendViaControl(switchValueEventArgs);
                        }
                        else
                        {
                            this.releaseSurfaceId = switchValueEventArgs.SurfaceId;
                            // One shot, with an Infinite period. Re-arming replaces any pending
                            // due time, so a second short release within 500 ms pushes back the
                            // single Released and overwrites the surface id.
                            this.releaseTimer.Change(HoldMilliseconds, Timeout.Infinite);
                        }
                        break;
                    case SwitchEventType.Unlatched:
                        // Disarming drops a pending delayed Released, so if Unlatched arrives
                        // within 500 ms of a short release, the original never gets that Released.
                        this.releaseTimer.Change(Timeout.Infinite,Timeout.Infinite);
                        // With pressTime cleared, a later release that has no new Pressed takes
                        // the timer path.
                        this.pressTime = null;
                        this.SendViaControl(switchValueEventArgs);
                        break;
                    default:
                        this.SendViaControl(switchValueEventArgs);
                        break;
                }
            }
            /// <summary>
            /// Runs on a timer thread and sends the delayed Released with the stored surface id.
            /// </summary>
            private void ReleaseTimerCallback(object state)
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("SwitchHeldTimerCallback");
                    SwitchValueEventArgs intendedArgs = new SwitchValueEventArgs(SwitchEventType.Released, this.releaseSurfaceId);
                    SendViaControl(intendedArgs);
                }
                catch (Exception ex)
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SwitchHeldTimerCallback: Failed with {0}", ex);
                    // Rethrowing leaves the exception unhandled on the timer thread, which ends
                    // the process. Otherwise the exception is only logged.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Cleared in finally so the name set at the start is removed whether or not
                    // the send failed.
                    ThreadManager.ClearDebugName();
                }
            }
            private void SendViaControl(SwitchValueEventArgs args)
            {
                PressHoldSwitch.trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", args.SwitchValue);
                this.adaptor.control.Send(args);
            }
        }
    }

}

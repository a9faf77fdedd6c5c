using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	/// <summary>
	/// Adaptor function that provides a hold function for specified button and in doing so creates an extra button for the hold function that behaves like a switch
	/// </summary>
	/// <remarks>
	/// When configured, assigns an AssignerFunction to the same control as the original function. The Hold function acts as a PressHoldSwitch and works to a fixed delay length.
	/// </remarks>
	public class PressHoldSwitch : IDisposable
	{
		// function created to communicate with control
		private readonly ActionResolver controlFunction;

		// create a custom button to perform actions of hold button
		private readonly StubToken holdFunction;

		/// <summary>
		/// On a short release, send ForceOff to the underlying function while its last LED value is
		/// not flashing fast.
		/// </summary>
		private readonly bool shortPressOff;

		/// <summary>
		/// On a short release, send ForceOn to the underlying function while its last LED value is
		/// flashing fast; shortPressOff is checked first and wins when both are set.
		/// </summary>
		private readonly bool shortPressOn;

		private readonly bool passLegendsThrough;

		/// <summary>
		/// Legends shown on the hold control when none are given; a null argument also turns on
		/// legend pass-through.
		/// </summary>
		private static readonly string[] DefaultEmptyLegends = new string[] { "----" };
		private static readonly SeverityTraceSource Logger = new SeverityTraceSource("PressHoldSwitch");

		/// <summary>
		/// Create a hold switch on top of another function.
		/// </summary>
		/// <param name="originalFunctionName">The name of the underlying function in the assignment that is being wrapped.</param>
		/// <param name="originalFunctionRegularity">The regularity of the function being wrapped.</param>
		/// <param name="originalFunctionRegular">The regular of the function being wrapped.</param>
		/// <param name="originalFunctionIndex">The index of the function being wrapped.</param>
		/// <param name="originalFunctionLocation">The location of the function being wrapped.</param>
		/// <param name="holdSwitchFunctionName">THe name of the new hold switch function.</param>
		/// <param name="shortPressOff">On a short press, switch the underlying function off while its LED is not flashing.</param>
		/// <param name="shortPressOn">On a short press, switch the underlying function on while its LED is flashing.</param>
		/// <param name="holdSwitchFunctionLegends">Legends to be displayed on the hold control; null passes the legends through</param>
		public PressHoldSwitch(string originalFunctionName, AssignerRegularity originalFunctionRegularity,
			int originalFunctionRegular, int originalFunctionIndex, AssignerFunctionLocation originalFunctionLocation,
			string holdSwitchFunctionName, bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null) // Constructor that accepts a function name
			: this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
				originalFunctionLocation,
				holdSwitchFunctionName,
				shortPressOff,
				shortPressOn,
				holdSwitchFunctionLegends)
		{
		}

		public PressHoldSwitch(FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation, string holdSwitchFunctionName,
			bool shortPressOff = false, bool shortPressOn = false, string[] holdSwitchFunctionLegends = null) // Constructor that accepts a function Id
			: this(originalFunctionId, holdSwitchFunctionName,
				shortPressOff,
				shortPressOn,
				holdSwitchFunctionLegends,
				originalFunctionLocation)
		{
		}

		public PressHoldSwitch(FunctionId originalFunctionId, string holdSwitchFunctionName, bool shortPressOff = false,
			bool shortPressOn = false, string[] holdSwitchFunctionLegends = null,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Main) // Constructor that accepts a function Id
		{
			this.shortPressOff = shortPressOff;
			this.shortPressOn = shortPressOn;
			// Must be read before the null legends are replaced by the defaults, or pass-through
			// could never be true.
			passLegendsThrough = holdSwitchFunctionLegends == null;
			holdSwitchFunctionLegends = holdSwitchFunctionLegends ?? DefaultEmptyLegends;

			// The control takes the regularity, regular and index of the wrapped function, so the
			// hold function sits at the same place as the original.
			controlFunction =
				new ActionResolver(holdSwitchFunctionName + ".PressHoldSwitchControl",
					originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);

			holdFunction = new StubToken(holdSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular,
				originalFunctionId.Index, this, holdSwitchFunctionLegends);

			// Assigning last means the underlying function can only reach this control once both
			// inner objects exist.
			Assigner.TheAssigner.AssignById(controlFunction, originalFunctionId, originalFunctionLocation);
		}

		public bool PassLegendsThrough => passLegendsThrough;

		/// <summary>
		/// The hold Hold function that is created on top of this function.
		/// </summary>
		/// <remarks>
		/// Can use this to chain further hold switches.
		/// </remarks>
		public AssignerFunction HoldAssignerFunction => holdFunction;

		protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
		{
			// Kept so a later release can tell whether the underlying function is flashing fast;
			// it stays null until the first display.
			latestLedValue = ledValueEventArgs; // store for shortPress
			holdFunction.SendToDisplays(ledValueEventArgs);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the hold function owns a timer; the control function holds nothing that
				// needs disposing here.
				holdFunction?.Dispose();
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion



		/// <summary>
		/// Written from the display path and read from the input path, with no lock between them.
		/// </summary>
		private LedValueEventArgs latestLedValue;

		/// <summary>
		/// Control assigned to the original function, which forwards its LED displays and prepare
		/// data to the hold function.
		/// </summary>
		private class ActionResolver : AssignerControl
		{
			private readonly PressHoldSwitch holdSwitch;

			public ActionResolver(string Name, AssignerRegularity Regularity, int Regular, int Index, PressHoldSwitch holdSwitch)
				: base(Name, Regularity, Regular, Index)
			{
				this.holdSwitch = holdSwitch;
			}

			public override void Display(ValueEventArgs e)
			{
				LedValueEventArgs ledEvent = e as LedValueEventArgs;
				if (ledEvent == null)
				{
					Logger.TraceEvent(TraceEventType.Error, 0,
						"PressHoldSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
						e.GetType(), typeof(LedValueEventArgs));
					return;
				}

				holdSwitch.ControlDisplayValueChanged(ledEvent);
			}

			public override void Prepare(PrepareEventArgs e)
			{
				// With PassLegendsThrough false, the hold function keeps the legends it was built
				// with.
				HelperFunctions.PassOnPrepareData(e, holdSwitch.holdFunction, holdSwitch.PassLegendsThrough, true, true, true);
			}
		}

		// The extra function that receives the input of the hold button and passes it on to the underlying function
		private class StubToken : AssignerFunction, IDisposable
		{
			/// <summary>
			/// Hold threshold in milliseconds; a press released within it is short.
			/// </summary>
			private readonly int delayTime = 500;
			private readonly PressHoldSwitch holdSwitch;
			private readonly Timer holdTimer;
			/// <summary>
			/// TickCount of the last press; null after a FunctionHeld so a later release is not
			/// taken as long.
			/// </summary>
			private int? pressedTime;
			private short surfaceId;
			public StubToken(string Name, AssignerRegularity Regularity, int Regular,
				int Index, PressHoldSwitch holdSwitch, string[] legends)
				: base(Name, Regularity, Regular, Index, DisplayAs.LedButton, null,
					InputValidity.Valid, OutputValidity.Valid, DisplayUnits.NotSet, LedColourType.Green, true)
			{
				this.holdSwitch = holdSwitch;
				holdTimer = new Timer(FunctionHeldTimerCallback);
				AddLegends(legends); // add a set of legends - temporary for ease of display 
			}

			protected internal override void Input(ValueEventArgs e)
			{
				SwitchValueEventArgs switchEvent = e as SwitchValueEventArgs;
				if (switchEvent == null)
				{
					Logger.TraceEvent(TraceEventType.Error, 0,
						"PressHoldSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
					return;
				}

				Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", switchEvent.SwitchValue);

				switch (switchEvent.SwitchValue)
				{
					case SwitchEventType.SwitchedOn:
						// The press goes straight through so the underlying function reacts at
						// once; only the release is judged by length.
						pressedTime = Environment.TickCount;
						ControlInput(switchEvent);
						break;
					case SwitchEventType.SwitchedOff:
						// The short-press checks come before the timing check, so with either
						// option set, a release with a known LED value is never passed on by press
						// length.
						if (holdSwitch.shortPressOff && holdSwitch.latestLedValue != null
								 && holdSwitch.latestLedValue.LedStatus != LedStatus.FlashFast)
						{
							// if we perform a short press and at the time of holding down, the function is in a routed state,
							// we want to release the function and return to a cleared state
							ControlInput(new SwitchValueEventArgs(SwitchEventType.ForceOff, switchEvent.SurfaceId));
						}
						else if (holdSwitch.shortPressOn && holdSwitch.latestLedValue != null
								 && holdSwitch.latestLedValue.LedStatus == LedStatus.FlashFast)
						{
							// if we perform a short press and at the time of holding down, the function is in a cleared state,
							// we want to release the function and make a route
							ControlInput(new SwitchValueEventArgs(SwitchEventType.ForceOn, switchEvent.SurfaceId));
						}
						else if (pressedTime.HasValue && Environment.TickCount - pressedTime.Value > delayTime)
						{
							// Released after the threshold: pass the release on now.
							ControlInput(switchEvent);
						}
						else
						{
							// Short release: the release is held back for delayTime, so a
							// FunctionHeld arriving within 500 ms cancels it and the underlying
							// function sees the hold without a release first.
							surfaceId = switchEvent.SurfaceId;
							// One-shot timer; a second short release restarts the countdown and
							// overwrites surfaceId.
							holdTimer.Change(delayTime, Timeout.Infinite);
						}
						break;

					case SwitchEventType.FunctionHeld:
						// Stops a pending delayed release from following the hold.
						holdTimer.Change(Timeout.Infinite, Timeout.Infinite);
						pressedTime = null;
						ControlInput(switchEvent);
						break;
					default:
						ControlInput(switchEvent);
						break;
				}
			}

			private void FunctionHeldTimerCallback(object state)
			{
				try
				{
					ThreadManager.AddAndSetDebugName("SwitchHeldTimerCallback");
					// The delayed release is sent with the surface id kept at the short release,
					// as the timer state is unused.
					SwitchValueEventArgs switchEvent = new SwitchValueEventArgs(SwitchEventType.SwitchedOff, surfaceId);
					ControlInput(switchEvent);
				}
				catch (Exception ex)
				{
					Logger.TraceEvent(TraceEventType.Error, 0, "SwitchHeldTimerCallback: Failed with {0}", ex);
					// Rethrowing from a timer thread ends the process, so this is only done when
					// the process is set to terminate on unhandled exceptions.
					if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					{
						throw;
					}
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			}

			private void ControlInput(SwitchValueEventArgs switchEvent)
			{
				Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchEvent.SwitchValue);
				holdSwitch.controlFunction.Send(switchEvent);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					holdTimer?.Dispose();
				}
			}

			#region IDisposable Members
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			#endregion
		}
	}
}

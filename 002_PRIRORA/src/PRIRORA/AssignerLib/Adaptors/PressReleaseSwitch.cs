using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
	/// <summary>
	/// Adaptor function that converts press and release actions into switch function hold actions
	/// </summary>
	/// <remarks>
	/// When configured, this assigns an AssignerFunction to the same control as the original
	/// function that can act on button releases to send a Hold action to the original switch function.
	/// The original switch function will not be aware that it is behind an adapter.
	/// </remarks>
	public class PressReleaseSwitch
	{
		private static readonly SeverityTraceSource Logger = new SeverityTraceSource("PressReleaseSwitch");

		private static readonly string[] DefaultEmptyLegends = new string[] { "----" };

		public PressReleaseSwitch(FunctionId originalFunctionId, string pressReleaseSwitchFunctionName,
			string[] releaseSwitchFunctionLegends = null,
			AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Main) // Constructor that accepts a function Id
		{
			// Must be read before the null legends are replaced by the defaults.
			passLegendsThrough = releaseSwitchFunctionLegends == null;
			releaseSwitchFunctionLegends = releaseSwitchFunctionLegends ?? DefaultEmptyLegends;

			// Unlike the hold switch, no dot separates the name from the control suffix.
			controlFunction =
				new DialogContext(pressReleaseSwitchFunctionName + "PressReleaseSwitchControl", originalFunctionId.Regularity,
					originalFunctionId.Regular,
					originalFunctionId.Index, this);

			releaseFunction = new DeploymentAttribute(pressReleaseSwitchFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular,
				originalFunctionId.Index, this, releaseSwitchFunctionLegends);

			// Assigned last so the release function exists before the underlying function can
			// display through the control.
			Assigner.TheAssigner.AssignById(controlFunction, originalFunctionId, originalFunctionLocation);
		}

		public bool PassLegendsThrough => passLegendsThrough;

		protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
		{
			releaseFunction.SendToDisplays(ledValueEventArgs);
		}

		private readonly bool passLegendsThrough;

		// function created to communicate with control
		private readonly DialogContext controlFunction;
		// create a custom button to perform actions of release button
		private readonly DeploymentAttribute releaseFunction;
		/// <summary>
		/// Control on the original function that forwards its LED displays and prepare data to the
		/// release function.
		/// </summary>
		private class DialogContext : AssignerControl
		{
			private readonly PressReleaseSwitch releaseSwitch;

			public DialogContext(string Name, AssignerRegularity Regularity, int Regular, int Index, PressReleaseSwitch releaseSwitch)
				: base(Name, Regularity, Regular, Index)
			{
				this.releaseSwitch = releaseSwitch;
			}

			public override void Display(ValueEventArgs e)
			{
				if (e is LedValueEventArgs ledEvent)
				{
					releaseSwitch.ControlDisplayValueChanged(ledEvent);
				}
				else
				{
					Logger.TraceEvent(TraceEventType.Error, 0,
						"PressReleaseSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
						e.GetType(), typeof(LedValueEventArgs));
				}
			}

			public override void Prepare(PrepareEventArgs e)
			{
				HelperFunctions.PassOnPrepareData(e, releaseSwitch.releaseFunction, releaseSwitch.PassLegendsThrough, true, true, true);
			}
		}

		/// <summary>
		/// Function on the surface that turns each release into a release followed by a
		/// FunctionHeld for the underlying function.
		/// </summary>
		private class DeploymentAttribute : AssignerFunction
		{
			private readonly PressReleaseSwitch releaseSwitch;
			/// <summary>
			/// Last event sent on; starts as the enum default.
			/// </summary>
			private SwitchEventType latestSwitchEvent;
			public DeploymentAttribute(string Name, AssignerRegularity Regularity, int Regular, int Index,
				PressReleaseSwitch releaseSwitch, string[] legends)
				: base(Name, Regularity, Regular, Index, DisplayAs.LedButton, null,
					InputValidity.Valid, OutputValidity.Valid, DisplayUnits.NotSet, LedColourType.Green, true)
			{
				this.releaseSwitch = releaseSwitch;
				AddLegends(legends); // add a set of legends - temporary for ease of display 
			}

			protected internal override void Input(ValueEventArgs e)
			{
				SwitchValueEventArgs switchEvent = e as SwitchValueEventArgs;
				if (switchEvent is null)
				{
					Logger.TraceEvent(TraceEventType.Error, 0,
						"PressReleaseSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
					return;
				}

				if (switchEvent.SwitchValue == SwitchEventType.SwitchedOff)
				{
					// Order matters: the underlying function gets the release first, then the
					// hold, so it handles a plain release as a hold.
					ControlInput(switchEvent);
					ControlInput(new SwitchValueEventArgs(SwitchEventType.FunctionHeld, switchEvent.SurfaceId));
				}
				else if (switchEvent.SwitchValue == SwitchEventType.FunctionHeld
				         && latestSwitchEvent != SwitchEventType.FunctionHeld)
				{
					ControlInput(switchEvent);
				}
				else
				{
					ControlInput(switchEvent);
				}
			}

			private void ControlInput(SwitchValueEventArgs switchEvent)
			{
				Logger.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchEvent.SwitchValue);
				// Recorded before sending, so an input raised while sending already sees this
				// event.
				latestSwitchEvent = switchEvent.SwitchValue;
				releaseSwitch.controlFunction.Send(switchEvent);
			}
		}
	}
}

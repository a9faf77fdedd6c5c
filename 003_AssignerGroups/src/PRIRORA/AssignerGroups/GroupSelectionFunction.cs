using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Function that swaps groups when pressed
	/// </summary>
	public class GroupSelectionFunction : AssignerFunction
	{
		/// <summary>
		/// Trace source
		/// </summary>
		private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(GroupSelectionFunction));

		/// <summary>
		/// Initial LED state
		/// </summary>
		private static readonly LedValueEventArgs initialLed = LedValueEventArgs.Off;

		/// <summary>
		/// Functions to be switched on at startup
		/// </summary>
		private static List<GroupSelectionFunction> defaultOnFunctions = new List<GroupSelectionFunction>();

		/// <summary>
		/// Container holding all GroupSelectionFunctions
		/// </summary>
		private static readonly Dictionary<UInt64, GroupSelectionFunction> functionsById = new Dictionary<UInt64, GroupSelectionFunction>();

		/// <summary>
		/// FunctionGroupSwapper to be used when this function switches groups
		/// </summary>
		private readonly FunctionGroupSwapper groupSwapper;

		/// <summary>
		/// Set of mutually exclusive functions this one belongs to
		/// </summary>
		private readonly GroupSelectionFunctionIntercancelSet intercancelSet = null;

		/// <summary>
		/// Keep the last LED setting
		/// </summary>
		private LedValueEventArgs ledState = initialLed;

		/// <summary>
		/// Allow the source LED to be switched off by the second input switch event
		/// </summary>
		private readonly bool allowSwitchOff;

		/// <summary>
		/// Register the diagnostic commands
		/// </summary>
		static GroupSelectionFunction()
		{
			// Commands are registered the first time the type is used, which needs GroupManager's
			// singleton to exist by then.
			AddCommands();
		}

		/// <summary>
		/// Create a GroupSelectionFunction
		/// </summary>
		/// <param name="name">The ProfileItem name</param>
		/// <param name="regularity">The ProfileItem regularity</param>
		/// <param name="regular">The ProfileItem regular</param>
		/// <param name="index">The ProfileItem index</param>
		/// <param name="legends">The legends to display when this button has "sent" an event</param>
		/// <param name="intercancelSet">Set of mutually exclusive functions this one belongs to</param>
		/// <param name="baseColour">The default LED colour</param>
		/// <param name="defaultOn"> Switch the function on when constructed</param>
		/// <param name="allowSwitchOff">Allow sending the off transition to switch off the LED</param>
		public GroupSelectionFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			string[] legends,
			GroupSelectionFunctionIntercancelSet intercancelSet,
			LedColourType baseColour = LedColourType.Red,
			bool defaultOn = false,
			bool allowSwitchOff = false)
			: base(name, regularity, regular, index, DisplayAs.Number, initialLed, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Number, baseColour, true)
		{
			// The base is built with the LED off and with valid input and output.
			AddLegends(legends);

			// Starts empty; callers set up its groups through the FunctionGroupSwapper property.
			groupSwapper = new FunctionGroupSwapper();
			this.allowSwitchOff = allowSwitchOff;
			// Already initialised at the field; setting it again leaves the LED state as off.
			ledState = initialLed;

			// Use the set to make the selections mutually exclusive
			if (intercancelSet != null)
			{
				// Joining the set lets pressing this function turn off the LEDs of the other
				// members.
				this.intercancelSet = intercancelSet;
				// Adding a second function with the same id makes Dictionary.Add throw, so ids
				// must be unique.
				intercancelSet.AddFunction(this);
			}

			// Register for lookup by id
			functionsById.Add(Id.HashU64, this);

			// If defaultOn remember those that are to be switched on at startup
			if (defaultOn)
				defaultOnFunctions.Add(this);
		}

		/// <summary>
		/// Create from a FunctionId
		/// </summary>
		/// <param name="functionId">The FunctionId used by the GroupSelectionFunction</param>
		/// <param name="legends">The legends to display when this button has "sent" an event</param>
		/// <param name="intercancelSet">Set of mutually exclusive functions this one belongs to</param>
		/// <param name="defaultOn"> Switch the function on when constructed</param>
		/// <param name="allowSwitchOff">Allow sending the off transition to switch off the LED</param>
		public GroupSelectionFunction(
			FunctionId functionId,
			string[] legends,
			GroupSelectionFunctionIntercancelSet intercancelSet,
			bool defaultOn = false,
			bool allowSwitchOff = false)
			: this(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, legends, intercancelSet, defaultOn: defaultOn, allowSwitchOff: allowSwitchOff) { }

		/// <summary>
		/// To be used when a function is asked to change groupings when pressed
		/// </summary>
		public FunctionGroupSwapper FunctionGroupSwapper => groupSwapper;

		/// <summary>
		/// Overridden Input method to process events, only switch events are handled
		/// </summary>
		/// <param name="e">The EventArgs to input</param>
		protected override void Input(ValueEventArgs e)
		{
			// Only switch events are handled
			if (e is SwitchValueEventArgs inputData)
			{
				// A press while the LED is on AND allow off selects the switch off function of the set
				if (allowSwitchOff
					&& ledState.LedStatus != LedStatus.Off
					&& inputData.SwitchValue == SwitchEventType.Closed)
					// Switch on the switch off function
					intercancelSet?.SelectOnSwitchOffFunction?.Input(SwitchValueEventArgs.On);

				// Select on a press or release
				else if (inputData.SwitchValue == SwitchEventType.Closed || inputData.SwitchValue == SwitchEventType.Release)
				{
					// Update the stored LED state and apply the switching
					ledState = LedValueEventArgs.On;
					// The LED turns on before the others are switched off and before the groups
					// are swapped.
					SendToDisplays(ledState);

					// Switch off other functions
					intercancelSet?.SwitchOffOtherFunctions(this);

					// Swap in the groups
					groupSwapper.Swap();
				}
			}
			else
				trace.TraceEvent(
					TraceEventType.Error,
					0,
					"Ignoring input of type {0}",
					e.GetType());
		}

		/// <summary>
		/// Simply switch the LED off, not change the group context, used when another of a set is selected
		/// </summary>
		public void SwitchOffLed()
		{
			// IF the LED is already off
			if (LedValueEventArgs.Off.Equals(ledState))
				return;

			// Update the stored LED state and apply the switching
			ledState = LedValueEventArgs.Off;
			// Only the LED changes; the groups that are swapped in stay as they are.
			SendToDisplays(ledState);
		}

		/// <summary>
		/// Switch on all functions created to be on at startup
		/// </summary>
		public static void MakeInitialSelections()
		{
			// Null after the first call, so a later call does nothing.
			if (defaultOnFunctions != null)
			{
				// Each default-on function is handled as a press; with several in one set, the
				// last one processed stays lit.
				foreach (GroupSelectionFunction function in defaultOnFunctions)
					function.Input(SwitchValueEventArgs.On);
			}
			// Functions constructed after this point with defaultOn would hit a null list in the
			// constructor.
			defaultOnFunctions = null;
		}

		/// <summary>
		/// Create the diagnostic commands
		/// </summary>
		private static void AddCommands()
		{
			// Find the command level for GroupManager commands
			var groupCmdLevel = Singleton<GroupManager>.Instance.GroupCmdLevel;

			// The SELection level holds SHOW and FIRE, and is nested under the GroupManager
			// command level.
			var selectionCmdLevel = new CmdLevel("SELection", "GroupSelectionFunction diagnostics");
			selectionCmdLevel.AddCmd(
					new Cmd(
						"SHOW",
						"Show info on a GroupSelectionFunction",
						ShowCmd,
						new Argument[]
						{
							new MandatoryArgument("name", "The name of the FunctionGroup"),
							new MandatoryArgument("regularity", "The regularity of the FunctionGroup"),
							new MandatoryArgument("regular", "The regularity of the FunctionGroup"),
							new MandatoryArgument("index", "The regularity of the FunctionGroup")
						}));
			// Takes the same four arguments as SHOW and uses the same lookup.
			selectionCmdLevel
				.AddCmd(
					new Cmd(
						"FIRE",
						"Swap a GroupSelectionFunction's groups as if user has pressed it.",
						FireCmd,
						new Argument[]
						{
							new MandatoryArgument("name", "The name of the FunctionGroup"),
							new MandatoryArgument("regularity", "The regularity of the FunctionGroup"),
							new MandatoryArgument("regular", "The regularity of the FunctionGroup"),
							new MandatoryArgument("index", "The regularity of the FunctionGroup")
						}));

			// Added to the parent only after both commands are in place.
			groupCmdLevel.AddCmd(selectionCmdLevel);
		}

		/// <summary>
		/// Common to all commands in this level, locate the GroupSelectionFunction given the user arguments
		/// </summary>
		/// <param name="uaSet">The set of user arguments containing the GroupSelectionFunction details</param>
		/// <returns>The GroupSelectionFunction if located, null otherwise</returns>
		private static GroupSelectionFunction FindFunction(UserArgumentValues uaSet)
		{
			// Assume the worst
			GroupSelectionFunction result = null;

			// IF all data ok
			if (
				uaSet.GetValueForArgument("name", out string searchKey)
				&& uaSet.GetEnumValueForArgument("regularity", out AssignerRegularity searchRegularity)
				&& uaSet.GetInt32ValueForArgument("regular", out int searchRegular)
				&& uaSet.GetInt32ValueForArgument("index", out int searchIndex))
			{
				// Create the function id to look up
				var functionId = new FunctionId(searchKey, searchRegularity, searchRegular, searchIndex);
				// The lookup uses the 64-bit id hash, the same key the constructor registers with.
				if (functionsById.TryGetValue(functionId.HashU64, out GroupSelectionFunction function))
					result = function;
				else
					Console.WriteLine("Failed to find GroupSelectionFunction {0}", functionId);
			}

			// Null when an argument fails to parse (no message) or when no function has that id
			// (message printed).
			return result;
		}

		/// <summary>
		/// Implementation of the "GroupSelection SHOW" command.
		/// </summary>
		/// <param name="args">The argument values passed from the user</param>
		private static void ShowCmd(UserArgumentValues args)
		{
			// Locate the function and show its info
			var function = FindFunction(args);
			// FindFunction has already reported the failure, so nothing more is printed here.
			if (function != null)
			{
				// Output goes to the console, not to the trace source.
				Console.WriteLine("GroupSelectionFunction {0} contains swapper:", function.Id);
				// Only the swapper's contents are shown; the LED state is not.
				function.FunctionGroupSwapper.ShowSwapInfo();
			}
		}

		/// <summary>
		/// Implementation of the "GroupSelection FIRE" command.
		/// </summary>
		/// <param name="args">The argument values passed from the user</param>
		private static void FireCmd(UserArgumentValues args)
		{
			// Locate the function and apply it
			var function = FindFunction(args);
			// An id that is not found does nothing beyond the message FindFunction printed.
			if (function != null)
			{
				// Printed before the press is simulated.
				Console.WriteLine("GroupSelectionFunction {0} being applied.", function.Id);
				// Goes through Input, so the LED, the set's switch-off behaviour and
				// allowSwitchOff all apply just as for a real press.
				function.Input(SwitchValueEventArgs.On);
			}
		}
	}
}

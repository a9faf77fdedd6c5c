using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	/// <summary>
	/// Adaptor function that links Real assigner functions together
	/// </summary>
	/// <remarks>
	/// Input to this function is passed on to the primary function, and each linked function is
	/// moved according to its LinkBehaviour.  This is primarily designed for use where you have
	/// several physical Real Adjusters that should move together.
	/// </remarks>
	public class RealLinkedAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// Shared instance handed out as PrepareData until the primary function prepares; marks
		/// input and output as not valid.
		/// </summary>
		private static readonly PrepareEventArgs defaultPrepareData = new PrepareEventArgs
		{
			InputValid = InputValidity.NotValid,
			OutputValid = OutputValidity.NotValid
		};
		private readonly EventAssignerControl primaryFunctionCtrl; // control assigned to the primary function
		/// <summary>
		/// Null while the primary output is not valid or before it displays a real value; the delta
		/// and factor modes send nothing then.
		/// </summary>
		private double? displayValue; // last value displayed by the primary function

		private readonly Dictionary<EventAssignerControl, QueueList> linkedFunctionsDict;
		private bool linkIsActive;
		public bool LinkIsActive
		{
			get => linkIsActive;
			set => linkIsActive = value;
		}
		public RealLinkedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
			NetworkFunctionId primaryFunctionId,
			Dictionary<NetworkFunctionId, LinkBehaviour> linkedFunctions) : base(name, regularity, regular, index,
			defaultPrepareData.DisplayAs, null,
			InputValidity.Valid, OutputValidity.Valid, DisplayUnits.NotSet, LedColourType.Green, true)
		{
			PriroraAssert.Assert(linkedFunctions != null);
			LinkIsActive = true;
			primaryFunctionCtrl =
				new EventAssignerControl(ListPage(primaryFunctionId, true));
			primaryFunctionCtrl.PrepareChanged += Search; // register to do prepares and displays for the primary function
			primaryFunctionCtrl.DisplayChanged += ShowProject;
			Assigner.TheAssigner.AssignById(primaryFunctionCtrl, primaryFunctionId, primaryFunctionId.Location);
			linkedFunctionsDict = linkedFunctions
				.ToDictionary(x => new EventAssignerControl(ListPage(x.Key, false)), x => new QueueList(x.Value));
			foreach (var func in linkedFunctionsDict.Keys.Zip(linkedFunctions.Keys,
				(control, id) => new { ctrl = control, fn = id }))
			{
				// create a new control, register to do prepares and display, assign to linked function
				func.ctrl.PrepareChanged += FreeSelection;
				func.ctrl.DisplayChanged += ProcessToolbox;
				Assigner.TheAssigner.AssignById(func.ctrl, func.fn, func.fn.Location);
			}
		}

		public RealLinkedAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
			NetworkFunctionId primaryFunctionId, NetworkFunctionId linkedFunctionId, LinkBehaviour linkedBehaviour)
			: this(name, regularity, regular, index, primaryFunctionId,
				new Dictionary<NetworkFunctionId, LinkBehaviour> { { linkedFunctionId, linkedBehaviour } })
		{
		}

		protected override void CollatePrepareData()
		{
			if (PrepareData is null)
			{
				PrepareData = defaultPrepareData;
			}
		}

		private static ControlId ListPage(FunctionId functionId, bool primary)
		{
			// Primary example: a function named "Gain" gives "Gain.RealLinkedAdaptor.PrimaryCtrl";
			// a linked one gives "Gain.RealLinkedAdaptor.Ctrl".
			return new ControlId(functionId.Name + ".RealLinkedAdaptor." + (primary ? "Primary" : "") + "Ctrl", functionId.Regularity,
				functionId.Regular, functionId.Index);
		}
		private bool SearchControl()
		{
			if (PrepareData is null)
			{
				return false;
			}
			return PrepareData.OutputValid == OutputValidity.Valid;
		}

		private void Search(object sender, PrepareEventArgs args) // If the output is not valid, forget the displayed value
		{
			// Adopts the primary function's prepare data as this function's own before checking
			// validity.
			PrepareData = args;
			if (!SearchControl())
			{
				displayValue = null;
			}

			// Displays are not asked for again here; they arrive through ShowProject.
			PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
		}

		private void ShowProject(object sender, ValueEventArgs args) // What is sent to the display when the primary function displays a value
		{
			if (SearchControl())
			{
				if (args is RealValueEventArgs realEvent)
				{
					displayValue = realEvent.RealValue;
				}
			}

			// Every display is forwarded, even when the value is not stored.
			SendToDisplays(args);
		}

		private void FreeSelection(object sender, PrepareEventArgs args) // When a linked function is prepared, record whether its output is valid
		{
			if (sender is EventAssignerControl control && linkedFunctionsDict.TryGetValue(control, out QueueList listController))
			{
				listController.IsOutputValid = (args.OutputValid == OutputValidity.Valid);
				if (!listController.IsOutputValid)
				{
					// Clearing the value stops the delta and factor modes from moving a function
					// whose output is not valid.
					listController.LastDisplayedRealValue = null;
				}
			}
		}


		private class QueueList
		{
			private bool isOutputValid;
			private double? lastDisplayedRealValue; // hold what the display is

			private readonly LinkBehaviour linkBehaviour; // store link behaviour

			public QueueList(LinkBehaviour behaviour)
			{
				linkBehaviour = behaviour;
			}

			public bool IsOutputValid
			{
				get => isOutputValid;
				set => isOutputValid = value;
			}

			public double? LastDisplayedRealValue
			{
				get => lastDisplayedRealValue;
				set => lastDisplayedRealValue = value;
			}

			public LinkBehaviour LinkBehaviour => linkBehaviour;
		}

		private void ProcessToolbox(object sender, ValueEventArgs args)
		{
			if (sender is EventAssignerControl control
				 && args is RealValueEventArgs realEvent
				 && linkedFunctionsDict.TryGetValue(control, out QueueList listController))
			{
				if (listController.IsOutputValid)
				{
					// Only stored while valid, so a value displayed before a valid prepare is
					// dropped.
					listController.LastDisplayedRealValue = realEvent.RealValue;
				}
			}
		}

		protected internal override void Input(ValueEventArgs e)
		{
			// When the link is off, or the input is not a real value, only the primary function
			// gets the input.
			if (LinkIsActive && e is RealValueEventArgs evt)
			{
				double primaryValue = evt.RealValue;
				foreach (var pair in linkedFunctionsDict)
				{
					var control = pair.Key;
					var linkedFunction = pair.Value;
					double? updateValue = null;
					switch (linkedFunction.LinkBehaviour)
					{
						case LinkBehaviour.Unchanged:
							{
								updateValue = primaryValue;
								break;
							}
						case LinkBehaviour.Delta:
							{
								// Example: primary shown 2, new value 5, linked shown 10 gives 13.
								if (displayValue is double realDisplayValue && linkedFunction.LastDisplayedRealValue.HasValue)
								{
									updateValue = linkedFunction.LastDisplayedRealValue.Value +
												(primaryValue - realDisplayValue);
								}
								break;
							}
						case LinkBehaviour.NegateDelta:
							{
								// Example: primary shown 2, new value 5, linked shown 10 gives 7.
								if (displayValue is double realDisplayValue && linkedFunction.LastDisplayedRealValue.HasValue)
								{
									updateValue = linkedFunction.LastDisplayedRealValue.Value -
												(primaryValue - realDisplayValue);
								}
								break;
							}
						case LinkBehaviour.Factor:
							{
								// Example: primary shown 2, new value 5, linked shown 10 gives 25;
								// a shown 0 is skipped to avoid dividing by zero.
								if (displayValue is double realDisplayValue && realDisplayValue != 0 && linkedFunction.LastDisplayedRealValue.HasValue)
								{
									updateValue = linkedFunction.LastDisplayedRealValue.Value * (primaryValue / realDisplayValue);
								}
								break;
							}
						case LinkBehaviour.InvertFactor:
							{
								// Example: primary shown 2, new value 5, linked shown 10 gives 4;
								// a new value of 0 is skipped to avoid dividing by zero.
								if (primaryValue != 0 && displayValue is double realDisplayValue && linkedFunction.LastDisplayedRealValue.HasValue)
								{
									updateValue = linkedFunction.LastDisplayedRealValue.Value * (realDisplayValue / primaryValue);
								}
								break;
							}
					}

					// A value equal to what the linked function shows is not sent again.
					if (updateValue is double updateRealValue && !updateRealValue.Equals(linkedFunction.LastDisplayedRealValue))
					{
						// only updates the displayed real, the real will eventually respond back with what we requested
						control.Send(new RealValueEventArgs(updateRealValue));
					}
				}

			}

			// The primary function gets the input after the linked ones, so displayValue still
			// holds the old value during the calculations above.
			primaryFunctionCtrl.Send(e);
		}



		public enum LinkBehaviour
		{
			Unchanged,
			Delta,
			NegateDelta,
			Factor,
			InvertFactor
		};

	}
}

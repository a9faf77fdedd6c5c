/*
 * Builds the generic-function controls for a meter source, gain offset, achieved gain and analogue
 * gain, and a bootstrap that registers imported commands. MeterSourceFunction passes each integer
 * it is given to its MeterAssignerFunction, which rebuilds a meter prepare payload with one entry.
 * AnalogueGainFunction uses OffsetKnobAssignerFunction. After ConnectOffset subscribes that
 * assigner to an IOffsetsValue source, it adds the offset to ranges and outputs and subtracts it
 * from inputs. GainOffsetFunction implements that source interface and raises OffsetChanged after
 * each hardware update. Listeners therefore re-prepare whenever the offset gain changes.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
	internal sealed class MeterAssignerFunction : GenericAssignerFunction
	{
        private static readonly string[] names = new string[] { "Mtr", "Meter" };

		/// <summary>
		/// Group and domain are fixed, so MeterIndex alone decides which transport meter entry
		/// CreateSourceInfo builds.
		/// </summary>
		private const short meterGroup = 0;

		private const MeterDomain meterDomain = MeterDomain.TransportMeter;

		private MeterOverloadDisplayMode overloadDisplayMode;
		private int meterIndex;

		public MeterAssignerFunction(FunctionId id, GenericFunction genericFunction)
				: base(id, DisplayAs.Integer, names, genericFunction, DisplayUnits.Ungrouped)
		{
			SetInputValidity(InputValidity.Enabled, true);
		}

		public int MeterIndex
		{
			get { return meterIndex; }
			set
			{
				// An unchanged index returns early, so setting the same value again does not
				// re-prepare.
				if (meterIndex == value)
					return;

				meterIndex = value;

				// The new index reaches the prepare payload only when CollatePrepareData next
				// runs, because that is where CreateSourceInfo reads MeterIndex.
				PrepareAgain();
			}
		}

		/// <summary>
		/// The meter assigner takes no input values: it marks every action as ignored and returns
		/// no value.
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			ignoreAction = true;

			return null;
		}

		public MeterOverloadDisplayMode OverloadDisplayMode
		{
			get { return overloadDisplayMode; }
			set
			{
				// Unlike MeterIndex there is no equality check, so every assignment re-prepares,
				// even when the mode is unchanged.
				overloadDisplayMode = value;

				PrepareAgain();
			}
		}

		private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
		{
			return new MeterPrepareEventArgs.SourceInfo(
					new MeterEntry(meterDomain, meterGroup, MeterIndex),
					MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
		}

		protected override void CollatePrepareData()
		{
			// PrepareData is created on the first collation and reused afterwards; the as-cast
			// below expects an existing PrepareData to be a MeterPrepareEventArgs.
			if (PrepareData == null)
				PrepareData = new MeterPrepareEventArgs();

			MeterPrepareEventArgs meterArgs = PrepareData as MeterPrepareEventArgs;

			// Clearing first keeps exactly one source entry, for the current index, however many
			// times collation runs.
			meterArgs.SourceInfoList.Clear();
			meterArgs.SourceInfoList.Add(CreateSourceInfo());
			meterArgs.MeterOverloadDisplayMode = OverloadDisplayMode;

			base.CollatePrepareData();
		}
	}


	internal sealed class MeterSourceFunction : ParameterControlIntRealGenericFunction
	{
		public MeterSourceFunction(FunctionId id)
			: base(-1, int.MinValue, int.MaxValue)
		{
			// The function pairs itself with a MeterAssignerFunction, no storage and no grouping;
			// MeterAssigner casts the assigner back to reach MeterIndex.
			SetFunctions(new MeterAssignerFunction(id, this), new NoGenericStorage(this), new NoGenericGrouping(this));
		}

		public MeterAssignerFunction MeterAssigner
		{
			get { return GenericAssignerFunction as MeterAssignerFunction; }
		}

		/// <summary>
		/// No hardware is driven here; values reach the meter only through SetValue forwarding them
		/// to the assigner.
		/// </summary>
		protected override void UpdateHardware()
		{

		}

		public override void SetValue(int value)
		{
			base.SetValue(value);

			// For example, SetValue(3) stores 3 through the base and then sets MeterIndex to 3,
			// which re-prepares unless the index was already 3.
			MeterAssigner.MeterIndex = value;
		}
	}

	internal class MeterSourceController : ParameterController<int>
	{
		public MeterSourceController(MeterSourceFunction function)
			: base(function)
		{

		}
	}

	internal sealed class OffsetKnobAssignerFunction : ActionLinkableKnobGenericAssignerFunction
	{
		/// <summary>
		/// Serialises reads and writes of offset between the change handler and the prepare, input
		/// and output paths.
		/// </summary>
		private readonly object offsetLock = new object();

		private double offset;

		public OffsetKnobAssignerFunction(FunctionId id, DisplayAs displayAs, string[] names, RealGenericFunction genericFunction, double increment)
			: base(id, displayAs, names, genericFunction, false, ScaleType.Linear, increment, DisplayUnits.Ungrouped)
		{

		}

		public double Offset
		{
			get { return offset; }
			private set { offset = value; }
		}

		public void ConnectOffset(IOffsetsValue<double> source)
		{
			source.OffsetChanged += OnOffsetChanged;
		}

		/// <summary>
		/// Runs when a connected source changes. It copies the source's Offset, then re-prepares
		/// without display and refreshes outputs inside the lock, so the ranges and outputs use the
		/// new offset.
		/// </summary>
		private void OnOffsetChanged(object sender, EventArgs e)
		{
			IOffsetsValue<double> offsetValue = sender as IOffsetsValue<double>;

			PriroraAssert.Assert(offsetValue != null);

			lock (offsetLock)
			{
				Offset = offsetValue.Offset;

				PrepareAgainNoDisplay();
				GenericFunction.RefreshOutputs();
			}
		}

		/// <summary>
		/// The base fills the ranges first and this method then shifts all four by the offset; for
		/// example, a base range of -10..60 with offset 6 becomes -4..66. When PrepareData is not
		/// real-valued, the ranges are left untouched.
		/// </summary>
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();

			RealPrepareEventArgs realArgs = PrepareData as RealPrepareEventArgs;

			if (realArgs == null)
				return;

			lock (offsetLock)
			{
				realArgs.ScaledMax += Offset;
				realArgs.ScaledMin += Offset;
				realArgs.TravelMax += Offset;
				realArgs.TravelMin += Offset;
			}
		}

		/// <summary>
		/// Subtracts the offset from the incoming raw value before the base handles it. For
		/// example, a knob value of 12 with offset 6 reaches the base as 6. linkedRawInputVal must
		/// be a RealValueEventArgs.
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			lock (offsetLock)
			{
				ValueEventArgs newValue = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);

				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, newValue, out ignoreAction);
			}
		}

		/// <summary>
		/// Adds the offset back to the display value and the current value; the ungrouped value
		/// passes through unchanged. A stored 6 with offset 6 therefore displays as 12 again,
		/// reversing AssignerAction.
		/// </summary>
		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			lock (offsetLock)
			{
				ValueEventArgs newDisplayVal = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
				ValueEventArgs newVal = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);

				return base.ConvertToOutput(newDisplayVal, currentUngroupedVal, newVal);
			}
		}

		/// <summary>
		/// Adds the offset to the base's linked value; a value that is not real triggers the assert
		/// and is returned unchanged.
		/// </summary>
		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			ValueEventArgs val = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
	
			RealValueEventArgs realVal = val as RealValueEventArgs;

			if (realVal != null)
			{
				double db = realVal.RealValue + Offset;
				val = new RealValueEventArgs(db);
			}
			else
			{
				PriroraAssert.Assert(false);
			}

			return val;
		}	
	}

	internal sealed class GainOffsetFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
	{
		private static readonly string[] names = new string[] { "GnOf", "Gain offset" };

		private EventHandler offsetChanged;

		public GainOffsetFunction(FunctionId id)
			: base(0d)
		{
			SetFunctions(new KnobGenericAssignerFunction(id, DisplayAs.Decibels, names, this, false, ScaleType.Linear, double.NaN, double.NaN, 1, DisplayUnits.Ungrouped, KnobGenericAssignerFunction.LinkBehaviour.NoAction, false, false),
					new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));

			GenericAssignerFunction.SetInputValidity(InputValidity.Enabled, true);
		}

		protected override void UpdateHardware()
		{
			base.UpdateHardware();

			// The event is raised after the base update, so listeners reading Offset see the value
			// just applied.
			RaiseOffsetChanged();
		}

		/// <summary>
		/// The offset is this function's own current gain value, read by assigners connected
		/// through IOffsetsValue.
		/// </summary>
		public double Offset
		{
			get { return CurrentRealValue.RealValue; }
		}

		public event EventHandler OffsetChanged
		{
			// Lock-free add: the CompareExchange loop retries whenever another thread replaced the
			// delegate between the read and the swap, so no subscriber is lost.
			add
			{
				EventHandler container;
				EventHandler existing;

				container = offsetChanged;

				do
				{
					existing = container;

					EventHandler combined = (EventHandler)Delegate.Combine(existing, value);

					container = System.Threading.Interlocked.CompareExchange<EventHandler>(ref offsetChanged, combined, existing);
				} 
				while (container != existing);
			}

			// Removes a subscriber with the same retry loop as add, so concurrent removals and
			// additions do not overwrite each other.
			remove
			{
				EventHandler container;
				EventHandler existing;

				container = offsetChanged;

				do
				{
					existing = container;

					EventHandler combined = (EventHandler)Delegate.Remove(existing, value);

					container = System.Threading.Interlocked.CompareExchange<EventHandler>(ref offsetChanged, combined, existing);
				}
				while (container != existing);
			}
		}

		private void RaiseOffsetChanged()
		{
			// Primitive thread safe event raising.

			EventHandler snapshotOutput = offsetChanged;

			// Copying into a local first means a concurrent last unsubscribe cannot null the
			// delegate between the check and the call.
			if (snapshotOutput != null)
				snapshotOutput(this, EventArgs.Empty);
		}
	}

	internal sealed class AchievedGainFunction : GainParameterControlRealGenericFunction
	{
		private static readonly string[] names = new string[] { "AcGn", "Achieved Gain" };

		internal static bool IsOnConsole
		{
			get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
		}

		public AchievedGainFunction(FunctionId id)
			: base(GetDefaultValue())
		{
			SetFunctions(new KnobGenericAssignerFunction(id, DisplayAs.Decibels, names, this, false, ScaleType.Linear, double.NaN, double.NaN, 1, DisplayUnits.Ungrouped, KnobGenericAssignerFunction.LinkBehaviour.NoAction, false, false),
					new NoGenericStorage(this),
					new LinkToMasterSlaveGenericGrouping(this));
		}

		/// <summary>
		/// Gives 100 when running on a console or pretending to be one, and 0 otherwise.
		/// </summary>
		private static double GetDefaultValue()
		{
			if (!IsOnConsole)
				return 0;

			return 100;
		}
	}

	internal sealed class AnalogueGainFunction : GainParameterControlRealGenericFunction
	{
		private static readonly string[] names = new string[] { "Gain", "Analogue Gain" };

		private const double gainIncrement = 0.5;

		public AnalogueGainFunction(FunctionId id, AutoSection autoSection)
			: base(0d)
		{
			SetFunctions(new OffsetKnobAssignerFunction(id, DisplayAs.Decibels, names, this, gainIncrement),
					CreateStorage(autoSection), CreateGrouping());
		}

		private GenericStorage CreateStorage(AutoSection autoSection)
		{
			// AutoSection.Off means no storage; any other section gets offset-aware snapshot
			// storage for that section.
			if (autoSection == AutoSection.Off)
				return new NoGenericStorage(this);
			else
				return new OffsetRealSnapshotStorageGenericStorage(this, autoSection, false);
		}

		private LinkToMasterSlaveGenericGrouping CreateGrouping()
		{
			return new LinkToMasterSlaveGenericGrouping(this);
		}
	}

	/// <summary>
	/// Shared MEF export, so one bootstrap instance registers the command level.
	/// </summary>
	[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
	[System.ComponentModel.Composition.Export(typeof(IServerBootstrapComponent))]
	internal sealed class GenericControlCmdBootstrap : InitComponentImporter<ICommand>, IServerBootstrapComponent
	{
		private readonly CmdLevel cmdLevel = new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");

		private GenericControlCmdBootstrap()
		{
			TraceConstruction();
		}

		public void TraceConstruction()
		{
			(this as IServerBootstrapComponent).TraceConstructionExtension();
		}

		/// <summary>
		/// The command level is registered with the SolraLor level and then filled with every imported
		/// command once imports are satisfied.
		/// </summary>
		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();

			PRIRORA.SolraLor.Diagnostics.Init.SolraLorCmdLevel.AddCmd(cmdLevel);

			// Each imported ICommand contributes its Cmd to this level.
			foreach (ICommand cmd in Components)
				cmdLevel.AddCmd(cmd.Cmd);
		}
	}
}

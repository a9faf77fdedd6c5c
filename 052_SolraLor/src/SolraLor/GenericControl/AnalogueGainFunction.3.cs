/*
 * Sets up an analogue gain control starting at 0 whose knob is an OffsetKnobAssignerFunction with
 * a 0.5 time constant, so its range and output can be shifted by an external offset. Which storage
 * it gets depends on the auto section.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal sealed class AnalogueGainFunction : GainParameterControlRealGenericFunction
	{
		private static readonly string[] Names = new[]
		{"Gain", "Analogue Gain"};

		private const double TimeConstant = 0.5;

		public AnalogueGainFunction(FunctionId functionId, AutoSection autoSection)
			: base(0.0d)
		{
			SetFunctions(new OffsetKnobAssignerFunction(functionId, DisplayAs.Db, Names, this, TimeConstant),
						CreateStorage(autoSection),CreateGrouping());
		}

		private GenericStorage CreateStorage(AutoSection autoSection)
		{
			// With AutoSection.Off nothing is stored; any other section gets offset-aware snapshot
			// storage for that section.
			return autoSection == AutoSection.Off
					? new NoGenericStorage(this)
					: new OffsetRealSnapshotStorageGenericStorage(this,
						autoSection, false);
		}
		private LinkToMasterSlaveGenericGrouping CreateGrouping()
		{
			return  new LinkToMasterSlaveGenericGrouping(this);
		}
	}
}

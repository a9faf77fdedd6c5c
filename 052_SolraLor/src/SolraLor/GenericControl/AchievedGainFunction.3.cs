/*
 * Sets up a gain function whose starting value is 100 when the process runs on a console, real or
 * pretended, and 0 otherwise. It wires a linear dB knob with no storage and master/slave link
 * grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
	internal sealed class AchievedGainFunction : GainParameterControlRealGenericFunction
	{
		private static readonly string[] Names = new[]
		                                            {"AcGn", "Achieved Gain"};

		public AchievedGainFunction(FunctionId functionId)
			: base(GetInitialGain())
		{
		    var gain = new KnobGenericAssignerFunction(functionId, DisplayAs.Db, Names, this, false,
				ScaleType.Linear, double.NaN, double.NaN, 1d, DisplayUnits.None);

			SetFunctions(gain, new NoGenericStorage(this),new LinkToMasterSlaveGenericGrouping(this));
		}

		internal static bool IsOnConsole
		{
			get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }
		/// <summary>
		/// Must stay static because it runs inside the base-constructor call, before the instance
		/// exists.
		/// </summary>
		private static double GetInitialGain() => IsOnConsole
            ? 100d : 0;
    }
}

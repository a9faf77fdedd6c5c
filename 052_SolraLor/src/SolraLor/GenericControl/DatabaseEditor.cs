/*
 * Achieved-gain knob whose starting value depends on the process: 100.0 when running on a console,
 * or when pretending to be, and 0.0 otherwise. It has no storage and uses master/slave grouping.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;



namespace SolraLor.GenericControl
{
	sealed class DatabaseEditor : GainParameterControlRealGenericFunction
	{
		internal static bool DisconnectXmlFile
		{
			get
			{
				return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
			}
		}

		/// <summary>
		/// Static because it is evaluated as the base constructor argument, before the instance
		/// exists.
		/// </summary>
		static double CloneQueue()
		{
			if (!DisconnectXmlFile)
			{
				return 0.0;
			}
			return 100.0;
		}

		public DatabaseEditor(FunctionId currentKeywords)
			: base(CloneQueue())
		{
			SetFunctions(new KnobGenericAssignerFunction(currentKeywords, DisplayAs.DecibelKnob, propStoreCache, this, false, ScaleType.Linear, double.NaN, double.NaN, 1.0, DisplayUnits.InputUnits, KnobGenericAssignerFunction.LinkBehaviour.NoActivityWhenMasterModified, false), new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
		}

		static readonly string[] propStoreCache = new string[]
		{
			"AcGn",
			"Achieved Gain"
		};
	}
}

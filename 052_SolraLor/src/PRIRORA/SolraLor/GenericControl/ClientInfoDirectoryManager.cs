/*
 * Sets up a real-valued achieved-gain parameter with a linear knob assigner, no storage and
 * master/slave linking. Its starting value depends on whether the process is, or pretends to be,
 * on a console.
 */
using JetBrains.Annotations;
using PRIRORA.TempestUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class ClientInfoDirectoryManager :
#pragma warning restore 1591
		GainParameterControlRealGenericFunction
	{
		public ClientInfoDirectoryManager(FunctionId captionID)
			: base(LoadToolbox())
		{
			SetFunctions(
				new KnobGenericAssignerFunction(
					captionID,
					DisplayAs.FunctionNameAndValueAndSuffixAndBorder,
					urlDisposed,
					this,
					false,
					ScaleType.Linear,
					double.NaN,
					double.NaN,
					1.0),
				new NoGenericStorage(this),
				new LinkToMasterSlaveGenericGrouping(this));
		}

		private static readonly string[] urlDisposed = new[]
		{
			"AcGn",
			"Achieved Gain"
		};

		internal static bool DisconnectXmlFile =>
			ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

		/// <summary>
		/// Returns 100.0 on a console or a pretended console, else 0.0; this becomes the base
		/// starting value.
		/// </summary>
		private static double LoadToolbox()
		{
			if (DisconnectXmlFile == false)
			{
				return 0.0;
			}

			return 100.0;
		}
	}
}

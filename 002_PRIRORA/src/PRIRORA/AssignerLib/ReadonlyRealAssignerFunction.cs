/*
 * Read-only real-valued function built on RealAssignerFunction, with a display form and range
 * chosen by the caller; input is ignored and SendValue sends new doubles.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyRealAssignerFunction : RealAssignerFunction
	{
		/// <summary>
		/// Passes NaN for two base arguments, with LocalComms input validity and
		/// DisplayUnits.First, rather than the InputInvalid used by the other read-only types.
		/// </summary>
		public ReadonlyRealAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, double initialValue, double minValue, double maxValue, string[] legends = null) : 
			base (name, regularity, regular, index, displayAs, initialValue, minValue, maxValue, double.NaN, double.NaN, InputValidity.LocalComms, DisplayUnits.First, LedColourType.Blue, false)
		{
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		public void SendValue (double newValue)
		{
			SendToDisplays (new RealValueEventArgs (newValue));
		}
	}
}

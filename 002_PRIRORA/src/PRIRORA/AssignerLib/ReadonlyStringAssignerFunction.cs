/*
 * Display-only string assigner function: input is marked invalid and ignored, and SendValue wraps
 * each new string in fresh text args for the displays.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyStringAssignerFunction : DisableableAssignerFunction
	{
		public ReadonlyStringAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, string initialString, string[] legends = null) : 
			base (name, regularity, regular, index, DisplayAs.DisplayAsString, new TextValueEventArgs (initialString), InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown)
		{
			// When legends is null, AddLegends is skipped.
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		public void SendValue (string newString)
		{
			SendToDisplays (new TextValueEventArgs (newString));
		}
	}
}

/*
 * Display-only integer assigner function: input is marked invalid and ignored, and SendValue wraps
 * each new integer in fresh args for the displays.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyIntAssignerFunction : DisableableAssignerFunction
	{
		public ReadonlyIntAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, int initialValue, LedColourType baseColour = LedColourType.Blue, string[] legends = null) : 
			base (name, regularity, regular, index, DisplayAs.DisplayAsInt, new IntValueEventArgs (initialValue), InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour)
		{
			// When legends is null, no legends are added.
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		public void SendValue (int newValue)
		{
			SendToDisplays (new IntValueEventArgs (newValue));
		}
	}
}

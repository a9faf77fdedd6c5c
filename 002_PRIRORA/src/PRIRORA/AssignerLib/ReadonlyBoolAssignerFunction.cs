/*
 * Display-only boolean assigner function: input is marked invalid and any Input call trips an
 * assertion. SendValue sends the shared True or False args to displays.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyBoolAssignerFunction : DisableableAssignerFunction
	{
		public ReadonlyBoolAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, BoolValueEventArgs initialValue, params string[] legends) :
			base (name, regularity, regular, index, DisplayAs.DisplayAsBool, initialValue, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown)
		{
			// legends is a params array, so it is null only when null is passed explicitly; a call
			// with no legends gives an empty array, which is still passed to AddLegends.
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		protected internal override void Input (ValueEventArgs e)
		{
			PriroraAssert.Assert (false, "ReadonlyBoolAssignerFunction received unexpected input.");
		}

		public void SendValue (bool state)
		{
			SendToDisplays (state ? BoolValueEventArgs.True : BoolValueEventArgs.False);
		}
	}
}

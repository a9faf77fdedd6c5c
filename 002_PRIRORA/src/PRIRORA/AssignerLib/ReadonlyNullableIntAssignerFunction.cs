/*
 * Display-only nullable integer assigner function: null is a valid value both at construction and
 * in SendValue and is wrapped like any other; input is ignored.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyNullableIntAssignerFunction : DisableableAssignerFunction
	{
		public ReadonlyNullableIntAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, int? initialValue, LedColourType baseColour = LedColourType.Blue) : 
			base (name, regularity, regular, index, DisplayAs.DisplayAsNullableInt, new NullableIntValueEventArgs(initialValue), InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		/// <summary>
		/// Each call creates new args; passing null sends an update with a null value rather than
		/// sending nothing.
		/// </summary>
		public void SendValue (int? newValue)
		{
			SendToDisplays (new NullableIntValueEventArgs (newValue));
		}
	}
}

/*
 * Display-only LED assigner function shown as a switch; it takes either ready-made LED args or an
 * LedStatus, which is converted with ToLedValueEventArgs. Input is ignored.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyLedAssignerFunction : DisableableAssignerFunction
	{
		public ReadonlyLedAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, LedValueEventArgs initialValue, string[] legends = null, LedColourType baseColour = LedColourType.Blue) :
			base (name, regularity, regular, index, DisplayAs.DisplayAsSwitch, initialValue, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour)
		{
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		/// <summary>
		/// Converts the status, Off by default, and delegates, so both constructors share the
		/// legend and colour handling.
		/// </summary>
		public ReadonlyLedAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, LedStatus initialValue = LedStatus.Off, string[] legends = null, LedColourType baseColour = LedColourType.Blue) :
			this (name, regularity, regular, index, initialValue.ToLedValueEventArgs (), legends, baseColour)
		{
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		/// <summary>
		/// Uses the same conversion as the constructor, so later statuses reach the displays in the
		/// same form as the initial one.
		/// </summary>
		public void SendLedStatusToDisplays (LedStatus ledStatus)
		{
			SendToDisplays (ledStatus.ToLedValueEventArgs ());
		}
	}
}

/*
 * Display-only function that shows a regularity and regular pair; input is ignored, and values may
 * be sent as ready-made args or as the two parts.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class ReadonlyRegularityRegularAssignerFunction : DisableableAssignerFunction
	{
		/// <summary>
		/// A null initialValue is replaced by RegularityRegularValueEventArgs.NotSet before the
		/// base receives it.
		/// </summary>
		public ReadonlyRegularityRegularAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, RegularityRegularValueEventArgs initialValue = null, LedColourType baseColour = LedColourType.Blue, string[] legends = null) :
			base (name, regularity, regular, index, DisplayAs.DisplayAsRegularityAndRegular, initialValue ?? RegularityRegularValueEventArgs.NotSet, InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour)
		{
			if (legends != null)
			{
				AddLegends (legends);
			}
		}

		protected internal override void Input (ValueEventArgs e)
		{
		}

		/// <summary>
		/// Passes the args through as given; unlike the constructor, it does not substitute NotSet
		/// for null.
		/// </summary>
		public void SendValue (RegularityRegularValueEventArgs newValue)
		{
			SendToDisplays (newValue);
		}

		/// <summary>
		/// Builds new args from the two parts.
		/// </summary>
		public void SendValue (AssignerRegularity regularity, int regular)
		{
			SendToDisplays (new RegularityRegularValueEventArgs (regularity, regular));
		}
	}
}

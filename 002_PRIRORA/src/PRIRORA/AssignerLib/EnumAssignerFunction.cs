/*
 * Base for assigner functions that show an enum value: it carries an optional list of valid enum
 * entries into the prepare data and sends enum values to displays. The list is set at construction
 * and can be replaced later with UpdateValidEnumEntriesAndValue, which prepares again without
 * display and then may send a new value.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	public abstract class EnumAssignerFunction<TEnum> : DisableableAssignerFunction where TEnum : struct
	{
		/// <summary>
		/// Null when no validEntries are supplied; it is copied into the prepare data unchanged.
		/// </summary>
		private TEnum[] outputCollection;

		protected EnumAssignerFunction (string name, AssignerRegularity regularity, int regular, int index, TEnum initialValue, TEnum[] validEntries = null) : 
			base (name, regularity, regular, index, DisplayAs.DisplayAsEnum, new EnumValueEventArgs<TEnum> (initialValue), InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.Blue)
		{
			outputCollection = validEntries;
		}

		protected override void CollatePrepareData ()
		{
			// Creates the enum prepare args only on the first call; later calls reuse them and
			// overwrite the entries.
			if (PrepareData == null)
			{
				PrepareData = new EnumPrepareEventArgs<TEnum> ();
			}

			(PrepareData as EnumPrepareEventArgs<TEnum>).ValidEnumEntries = outputCollection;

			base.CollatePrepareData();
		}

		public void SendEnumValueToDisplays (TEnum valueToSend)
		{
			SendToDisplays (new EnumValueEventArgs<TEnum> (valueToSend));
		}

		public void UpdateValidEnumEntriesAndValue (TEnum[] newValidEntries, System.Nullable<TEnum> newDisplayValue)
		{
			outputCollection = newValidEntries;

			// Runs before any value is sent, so the new entries are in place first; a null
			// newDisplayValue sends nothing.
			PrepareAgainNoDisplay ();

			if (newDisplayValue.HasValue)
			{
				SendEnumValueToDisplays (newDisplayValue.Value);
			}
		}
	}
}

/*
 * Holds formatted value text plus a units suffix. Units is a separate label that starts as null,
 * while UnitsSuffix starts empty.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public class ValueDisplayText
	{
		readonly string value;
		bool separateUnitsWithSpace;
		string units;
		string unitsSuffix = string.Empty;

		public ValueDisplayText(string value) =>
			this.value = value;

		public string Value => value;

		public string Units
		{
			get => units;
			set => units = value;
		}

		public string UnitsSuffix
		{
			get => unitsSuffix;
			set => unitsSuffix = value;
		}

		public bool SeparateUnitsWithSpace
		{
			get => separateUnitsWithSpace;
			set => separateUnitsWithSpace = value;
		}

		/// <summary>
		/// Joins value and suffix, with a space when requested: "2" and "BPM" give "2 BPM".
		/// </summary>
		public override string ToString() => separateUnitsWithSpace ? Value + " " + UnitsSuffix : Value + UnitsSuffix;
	}
}

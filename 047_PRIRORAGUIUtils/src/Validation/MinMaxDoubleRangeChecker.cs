namespace PRIRORA.GUIUtils.Validation {
	/// <summary>
	/// The range, ends included, that a typed number must fall in.
	/// </summary>
	public class MinMaxDoubleRangeChecker {
		public double Minimum { get; set; }

		public double Maximum { get; set; }

		public bool IsInRange(double value) {
			return value >= Minimum && value <= Maximum;
		}
	}
}

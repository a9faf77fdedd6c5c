using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation {
	/// <summary>
	/// The range a <see cref="MinMaxDoubleValidationRule"/> accepts, both ends included. Its ends may
	/// be changed after the rule is made, as the range of the validated value changes.
	/// </summary>
	public class MinMaxDoubleRangeChecker {
		public double Minimum { get; set; }

		public double Maximum { get; set; }

		/// <summary>
		/// True when the value lies within Minimum..Maximum.
		/// </summary>
		public bool IsInRange(double value) {
			return value >= Minimum && value <= Maximum;
		}
	}

	/// <summary>
	/// Accepts text (or a number) that reads as a double within <see cref="ValidRange"/>.
	/// </summary>
	public class MinMaxDoubleValidationRule : ValidationRule {
		public MinMaxDoubleRangeChecker ValidRange { get; set; }

		/// <inheritdoc />
		public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
			double number;
			if (value is double) {
				number = (double)value;
			} else if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float, cultureInfo, out number)) {
				return new ValidationResult(false, "Not a number");
			}

			if (ValidRange != null && !ValidRange.IsInRange(number)) {
				return new ValidationResult(false,
					string.Format(cultureInfo, "Must be between {0} and {1}", ValidRange.Minimum, ValidRange.Maximum));
			}

			return ValidationResult.ValidResult;
		}
	}
}

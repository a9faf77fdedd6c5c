using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation {
	/// <summary>
	/// Accepts text that reads as a number inside ValidRange.
	/// </summary>
	public class MinMaxDoubleValidationRule : ValidationRule {
		public MinMaxDoubleRangeChecker ValidRange { get; set; }

		public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
			if (!double.TryParse(value as string ?? value?.ToString(), NumberStyles.Float, cultureInfo, out double number)) {
				return new ValidationResult(false, "Not a number");
			}
			if (!ValidRange.IsInRange(number)) {
				return new ValidationResult(false, string.Format(cultureInfo, "Must be between {0} and {1}", ValidRange.Minimum, ValidRange.Maximum));
			}
			return ValidationResult.ValidResult;
		}
	}
}

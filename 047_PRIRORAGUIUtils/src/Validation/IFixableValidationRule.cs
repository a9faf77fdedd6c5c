namespace PRIRORA.GUIUtils.Validation {
	/// <summary>
	/// Interface for allowing access to the autofix methods on rules which support autofix. Entry point
	/// to GUI.
	/// </summary>
	public interface IFixableValidationRule {		
		/// <summary>
		/// Returns a corrected version of text that the rule can repair.
		/// </summary>
		string FixText(string text);
	}
}

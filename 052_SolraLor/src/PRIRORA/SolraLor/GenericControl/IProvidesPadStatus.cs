namespace PRIRORA.SolraLor.GenericControl
{
	/// <summary>
	/// Provides the current PAD state and amount
	/// </summary>
	public interface IProvidesPadStatus
	{
		/// <summary>
		/// Reports whether pad is on, its amount, and whether automatic pad is enabled.
		/// </summary>
		bool IsPadEnabled { get; }
		double PadAmount { get; }

		bool IsAutoPadEnabled { get; }
	}
}

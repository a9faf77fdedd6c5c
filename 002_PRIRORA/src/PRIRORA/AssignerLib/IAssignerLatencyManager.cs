namespace PRIRORA.AssignerLib {
	/// <summary>
	/// Required by designers
	/// </summary>
	public interface IAssignerLatencyManager {
		/// <summary>
		/// Shows state, with the preamble as a leading text.
		/// </summary>
		void LowLatency();
		void Show(string preamble);

		void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);
		AssignerLatencyMode GetAssignerLatencyMode();
	}

	/// <summary>
	/// Sets how the assigner's receive thread is scheduled.
	/// </summary>
	public enum AssignerLatencyMode {
		Normal,						// We use background threads except when graphs are changed
		SustainedLowWhenThingsChange,		// When things change, e.g switching functions, go into sustained low latency mode.
		AlwaysSustainedLow			// The receive thread is high priority all the time, so should only be used in the simulator
	}
}

/*
 * Interface for looking up local functions by FunctionId or by its four parts, reading the control
 * and function dictionary sizes, and getting or setting the latency mode.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib {
	public interface IAssignerInternals {
		AssignerFunction FindFunctionLocally(FunctionId functionId);
		AssignerFunction FindFunctionLocally(string functionName, AssignerRegularity functionRegularity, int functionRegular,
			int functionIndex);
		int GetControlDictionarySize();
		int GetFunctionDictionarySize();
		void SetAssignerLatencyMode(AssignerLatencyMode latencyMode);
		AssignerLatencyMode GetAssignerLatencyMode();
	}
}

/*
 * Enums naming where a function's new value came from, and whether a filter applies to snapshot
 * store, recall or both.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
	#region Enums
	public enum FunctionNewValueOrigin {
		Unknown,
		SnapshotRecall,
		DynamicAutomationPlayback,
		NonConsoleParameter,
	}
	#endregion Enums

	#region SnapshotStorageGenericStorageFilterSetMode
	public enum FilterSetMode {
		Store,
		Recall,
		Both
	}
	#endregion SnapshotStorageGenericStorageFilterSetMode
}

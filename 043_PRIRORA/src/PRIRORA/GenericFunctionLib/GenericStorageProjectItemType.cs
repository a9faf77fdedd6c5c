/*
 * Categories for grouping stored project items, such as faders, meters, solo, monitoring,
 * automation and legacy load phases.
 */
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;

namespace PRIRORA.GenericFunctionLib {
	#region GenericStorageProjectItemType
	public enum GenericStorageProjectItemType {
		Misc,
		MuteGroup,
		Fader,
		Meter,
		Solo,
		PathProcessing,
		LegacyBeforeLoad,
		LegacyLoadOnly,
		PanningSetup,
		Monitoring,
		ProductionAutomation,
		AfvControl,
		DawControl,
		DynamicAutomation,
	}
	#endregion GenericStorageProjectItemType
}

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.GenericFunctionLib {
	/// <summary>
	/// This class provides a generic class that has master/slave grouping that doesn't alter values
	/// between the grouped and non-grouped values
	/// </summary>
	public class NoGroupingMasterSlaveGenericGrouping: MasterSlaveGenericGrouping {
        public NoGroupingMasterSlaveGenericGrouping(GenericFunction genericFunction)
			: base(genericFunction, true, false) {}

		/// <summary>
		/// Grouping leaves values unchanged, so the requested value is returned as it is.
		/// </summary>
		protected override ValueEventArgs GetUngroupedValue(ValueEventArgs? masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs desiredDisplayVal, bool respectLockout) {
			return desiredDisplayVal;
		}

		protected override ValueEventArgs GetDisplayValue(ValueEventArgs? masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped,
		                                                  ValueEventArgs preGroupingVal) {
            return preGroupingVal;
        }
    }
}

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
	/// An IntercancellingBoolGenericFunction has a value that incorporates data about the function's status (on/off)
	/// </summary>
    public abstract class IntercancellingBoolGenericFunction : BoolGenericFunction {
        private readonly IntercancelSet? _intercancelSet;

        /// <summary>
        /// Constructs an IntercancellingBoolGenericFunction (typically a button) with an IntercancelSet
        /// </summary>
		/// <param name="intercancelSet">The IntercancelSet that should ensure only one function is valid as set. If
		/// you want this function to control the behaviour of the others then please call IntercancelSet.SetDefaultFunction()
		/// once you've constructed all your IntercancellingBoolGenericFunctions.</param>
        /// <param name="initValue">The initialisation value</param>
        protected IntercancellingBoolGenericFunction(IntercancelSet? intercancelSet, BoolValueEventArgs initValue):
        base(initValue){
            _intercancelSet = intercancelSet;

            if (_intercancelSet != null) {
                _intercancelSet.AddFunction(this);
            }
        }

        /// <summary>
        /// A value reaches the base only if the set allows it. Functions with no set always pass
        /// their value through.
        /// </summary>
        internal override void ApplyDisplayValue(ValueEventArgs value) {
            bool ok;

            if (_intercancelSet == null) {
                ok = true;
            } else {
                var newVal = (BoolValueEventArgs) value;
				var genericGrouping = GenericGrouping as MasterSlaveGenericGrouping;

				// A grouped slave whose masters exist and that isn't suspended bypasses the set,
				// so the master's state is followed even if the result breaks one-on-at-a-time.
				if (genericGrouping != null && genericGrouping.GetMasterFunctions().Count > 0 && !genericGrouping.SuspendAsSlave) {
					ok = true;
				} else {
					_intercancelSet.ApproveChange(this, newVal.BoolValue, out ok);
				}
			}

            if (ok) {
                base.ApplyDisplayValue(value);
            }
        }
    }
}

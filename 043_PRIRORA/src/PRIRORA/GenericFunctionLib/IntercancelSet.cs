using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// An IntercancelSet is used to group IntercancellingBoolGenericFunctions together so
    /// that only one function on at a time in the set. So, if one function, eg button, in the set
    /// is on and another button in the same IntercancelSet is then pressed, the first button turns
    /// off as the second turns on.
    /// </summary>
    public class IntercancelSet {
        /// <summary>
        /// Allows at most one function on at a time. _switchingFunctions guards against re-entry
        /// while other members are being switched off.
        /// </summary>
        private readonly List<IntercancellingBoolGenericFunction> _functions = new List<IntercancellingBoolGenericFunction>();
        private IntercancellingBoolGenericFunction? _defaultFunction;
        private bool _switchingFunctions;
        private bool _allowSwitchOff;

        /// <summary>
        /// Constructs an IntercancelSet. If the set isn't to allow a "nothing on" state then
        /// you must pass an IntercancellingBoolGenericFunction into the IntercancelSet via SetDefaultFunction().
        /// </summary>
        public IntercancelSet(bool allowSwitchOff = false) {
            _allowSwitchOff = allowSwitchOff;
        }

        public IEnumerable<IntercancellingBoolGenericFunction> IntercancellingFunctions => _functions;

        public void AllowSwitchOff() {
            _allowSwitchOff = true;
        }

        public void AddFunction(IntercancellingBoolGenericFunction newFunction) {
            _functions.Add(newFunction);
        }

        /// <summary>
        /// Defines the default function of the set: turning this function on turns all other
        /// functions off.
        /// </summary>
        /// <param name="defaultFunction"></param>
        public void SetDefaultFunction(IntercancellingBoolGenericFunction defaultFunction) {
            _defaultFunction = defaultFunction;
            AllowSwitchOff();
        }

		/// <summary>
		/// Decides whether a change may go ahead. While switching, turning on is refused and
		/// turning off is allowed, so the forced switch-offs go through. Turning on switches the
		/// others off first. Turning off is refused for the default function, or when switching off
		/// is not allowed.
		/// </summary>
		internal void ApproveChange(IntercancellingBoolGenericFunction function, bool newValue, out bool approved) {
			if (_switchingFunctions) {
				if (newValue) {
					approved = false;
				} else {
					approved = true;
				}
			} else {
				_switchingFunctions = true;

				if (newValue) {
					foreach (var otherFunction in _functions) {
						if (otherFunction != function && otherFunction.CurrentBoolValue.BoolValue) {
							// This nested SetValue comes back into this method with
							// _switchingFunctions set, so the switch-off is accepted.
							otherFunction.SetValue(BoolValueEventArgs.False, true);
						}
					}

					approved = true;
					_switchingFunctions = false;
				} else {
					if (_allowSwitchOff && (function != _defaultFunction)) {
						_switchingFunctions = false;

						// When the last function turns off, the default function is turned on, so
						// the set is never left with nothing on while a default exists.
						if ((_defaultFunction != null) &&
							!_functions.Any(f => (f != function) && f.CurrentBoolValue.BoolValue)) {
							_defaultFunction.SetValue(BoolValueEventArgs.True, true);
						}

						approved = true;
					} else {
						approved = false;
						_switchingFunctions = false;
					}
				}
			}
		}
    }
}

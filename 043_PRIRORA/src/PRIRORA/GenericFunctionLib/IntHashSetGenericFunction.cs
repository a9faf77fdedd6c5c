/*
 * A generic function whose value is a hash set of integers, exposed by casting the base class's
 * current value.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public abstract class IntHashSetGenericFunction: GenericFunction {

        protected IntHashSetGenericFunction(IntHashSetValueEventArgs initValue)
            : base(initValue, false) {
        }

        public IntHashSetValueEventArgs CurrentIntHashSetValue {
            get { return (IntHashSetValueEventArgs)CurrentValue; }
        }
    }
}

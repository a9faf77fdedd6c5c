/*
 * Immutable pair of a network id and a resource with value semantics, so two instances holding
 * equal values compare equal and hash alike, which suits use as a dictionary key or in sets.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace DanteDotNet
{
    internal sealed class FunctionService<T0, T1>
    {
        [DebuggerHidden]
        public FunctionService(T0 networkId, T1 resource)
        {
            this.networkIdValue = networkId;
            this.resourceValue = resource;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 networkIdValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 resourceValue;

        public T0 networkId
        {
            get { return networkIdValue; }
        }

        public T1 resource
        {
            get { return resourceValue; }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Any other type, or null, gives false; both fields are compared with their types'
            // default comparers, so null fields are handled.
            var obj = value as FunctionService<T0, T1>;
            return obj != null &&
                   EqualityComparer<T0>.Default.Equals(networkIdValue, obj.networkIdValue) &&
                   EqualityComparer<T1>.Default.Equals(resourceValue, obj.resourceValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Hash starts from a fixed seed, and each field's hash is folded in by
            // multiply-and-add, which wraps on overflow in the default unchecked context.
            int sp = -788459637;
            sp = sp * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(networkIdValue);
            sp = sp * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(resourceValue);
            return sp;
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces, e.g. "{ networkId = 5, resource = x }".
            return $"{{ networkId = {networkIdValue}, resource = {resourceValue} }}";
        }
    }
}

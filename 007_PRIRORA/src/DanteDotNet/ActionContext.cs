/*
 * Holds a network id and a resource as one immutable pair and gives it value equality over both
 * parts, so two instances built from equal values compare and hash the same.
 */
using System;
using System.Collections.Generic;

namespace DanteDotNet {
    internal sealed class ActionContext<T0, T1> {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 networkIdValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 resourceValue;
        [System.Diagnostics.DebuggerHidden]
        public ActionContext(T0 networkId, T1 resource) {
            this.networkIdValue = networkId;
            this.resourceValue = resource;
        }

        public T0 networkId {
            get {
                return networkIdValue;
            }
        }

        public T1 resource {
            get {
                return resourceValue;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value) {
            ActionContext<T0, T1> other = value as ActionContext<T0, T1>;
            // The `as` cast makes a null value or an object of any other type compare unequal;
            // default comparers let null components match each other.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(networkIdValue, other.networkIdValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(resourceValue, other.resourceValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode() {
            // Starts from a seed times the multiplier, then folds in each component's hash the
            // same way, so equal pairs always hash alike.
            return (unchecked(-788459637 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(networkIdValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(resourceValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString() {
            // Doubled braces print literal braces, and null components print as empty, e.g. `{
            // networkId = 5, resource =  }`.
            return string.Format("{{ networkId = {0}, resource = {1} }}", networkIdValue?.ToString(), resourceValue?.ToString());
        }
    }
}

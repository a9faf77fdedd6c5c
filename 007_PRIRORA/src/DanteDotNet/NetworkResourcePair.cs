/*
 * Read-only pair of a network id and a resource with value equality: two pairs are equal when both
 * parts match under the default comparers, and the hash code combines the same two parts, so equal
 * pairs can serve as dictionary or set keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DanteDotNet
{
    internal sealed class NetworkResourcePair<T0, T1>
    {
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly T0 networkIdValue;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly T1 resourceValue;

        [DebuggerHidden]
        public NetworkResourcePair(T0 networkId, T1 resource)
        {
            this.networkIdValue = networkId;
            this.resourceValue = resource;
        }

        public T0 networkId => this.networkIdValue;

        public T1 resource => this.resourceValue;

        [DebuggerHidden]
        public override bool Equals(Object value)
        {
            // The as cast gives null for a null argument or another type, so Equals returns false.
            NetworkResourcePair<T0, T1> other = value as NetworkResourcePair<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals( this.networkIdValue, other.networkIdValue ) &&
                   EqualityComparer<T1>.Default.Equals( this.resourceValue, other.resourceValue );
        }

        [DebuggerHidden]
        public override int GetHashCode()
            => ( unchecked( -788459637 * -1521134295 ) + EqualityComparer<T0>.Default.GetHashCode( this.networkIdValue ) ) * -1521134295 +
               EqualityComparer<T1>.Default.GetHashCode( this.resourceValue );

        [DebuggerHidden]
        public override string ToString()
            => String.Format(
                null,
                "{{ networkId = {0}, resource = {1} }}",
                this.networkIdValue?.ToString(),
                this.resourceValue?.ToString() );
    }
}

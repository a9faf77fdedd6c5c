/*
 * A generic, immutable pair of an RX channel and its subscription with value equality. Two pairs
 * are equal only when both parts match under their default comparers.
 */
using System.Collections.Generic;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Immutable pair of an RX channel and its subscription.
    /// </summary>
    internal sealed class ChannelSubscription<T0, T1>
    {
        public T0 rxChannel { get; }

        public T1 subscription { get; }

        public ChannelSubscription(T0 rxChannel, T1 subscription)
        {
            this.rxChannel = rxChannel;
            this.subscription = subscription;
        }

        public override bool Equals(object value)
        {
            var other = value as ChannelSubscription<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(rxChannel, other.rxChannel)
                && EqualityComparer<T1>.Default.Equals(subscription, other.subscription);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The two part hashes are folded in with a fixed seed and multiplier. Inside
                // unchecked, overflow wraps instead of throwing, and a null part hashes as 0.
                int hash = -1538211788 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(rxChannel);
                return hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(subscription);
            }
        }

        public override string ToString()
        {
            // Doubled braces print as literal braces, giving text such as "{ rxChannel = a,
            // subscription = b }".
            return string.Format("{{ rxChannel = {0}, subscription = {1} }}", rxChannel, subscription);
        }
    }
}

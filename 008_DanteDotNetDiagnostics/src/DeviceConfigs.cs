/*
 * A generic, immutable pair of a device and its configs with value equality, hashing and display
 * text. Equality requires both parts to match under their default comparers.
 */
using System.Collections.Generic;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Immutable pair of a device and its configs.
    /// </summary>
    internal sealed class DeviceConfigs<T0, T1>
    {
        public T0 device { get; }

        public T1 configs { get; }

        public DeviceConfigs(T0 device, T1 configs)
        {
            this.device = device;
            this.configs = configs;
        }

        public override bool Equals(object value)
        {
            var other = value as DeviceConfigs<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(device, other.device)
                && EqualityComparer<T1>.Default.Equals(configs, other.configs);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The seed here differs from ChannelSubscription's, while the multiplier is the
                // same. The unchecked block lets overflow wrap, and a null part contributes 0.
                int hash = -2132329431 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(device);
                return hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(configs);
            }
        }

        public override string ToString()
        {
            // Doubled braces print as literal braces, for example "{ device = d, configs = c }".
            return string.Format("{{ device = {0}, configs = {1} }}", device, configs);
        }
    }
}

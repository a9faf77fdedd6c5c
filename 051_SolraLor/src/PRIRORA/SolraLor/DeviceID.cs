using System;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Device id data object.
    /// </summary>
    [DataContract]
    public struct DeviceID : IEquatable<DeviceID>, IComparable<DeviceID>, INetDecoratable {
        /// <summary>
        /// Default instance of the <see cref="DeviceID"/> struct.
        /// </summary>
        public static readonly DeviceID Default = new DeviceID();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceID"/> struct.
        /// </summary>
        /// <param name="value">value.</param>
        public DeviceID(string value) : this() {
            this.Value = value;
        }

        /// <summary>
        /// Gets the raw value.
        /// </summary>
        /// <value>The Raw value.</value>
        [DataMember]
        public string Value { get; private set; }

        /// <summary>
        /// Converts to a string format.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString() {
            // A default-constructed id has a null value, so it prints as an empty string.
            return this.Value ?? string.Empty;
        }

        public string ToDecoratedString(DecoratedStringFlags flags) {
            // An empty or default id is never looked up and gives an empty string.
            if (string.IsNullOrEmpty(this.Value)) {
                return string.Empty;
            }
            // This maps the device to its host id and returns the domain name registered for that
            // host address. It therefore depends on NetManager.Instance being available.
            return NetManager.Instance.Domains.Lookup(new Address(NetManager.Instance.Hosts.GetHostId(this))).ToString();
        }

        public bool Equals(DeviceID other) {
            // Equality is ordinal string equality, so a null value equals only another null value.
            return this.Value == other.Value;
        }

        public int CompareTo(DeviceID other) {
            // Ordinal comparison keeps ordering culture-independent. A null value sorts before any
            // string.
            return string.CompareOrdinal(this.Value, other.Value);
        }

        /// <summary>
        /// Determines whether [is equal] [the specified object].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if [is equal] [the specified object]; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }
            return this.Equals((DeviceID) obj);
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>
        /// The Hashcode<see cref="int"/>.
        /// </returns>
        public override int GetHashCode() {
            // Null hashes to 0 so default ids can be used as dictionary keys.
            return this.Value == null ? 0 : this.Value.GetHashCode();
        }

        /// <summary>
        /// Determines whether [is equal] [the specified left].
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///   <c>true</c> if [is equal] [the specified left]; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(DeviceID left, DeviceID right) {
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether [is not equal] [the specified a].
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///   <c>true</c> if [is not equal] [the specified a]; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(DeviceID left, DeviceID right) {
            return !left.Equals(right);
        }
    }
}

using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Host id data object.
    /// </summary>
    [DataContract]
    public struct HostID : IComparable<HostID>, IEquatable<HostID>, INetDecoratable {
        /// <summary>
        /// Default instance of the <see cref="HostID"/> struct.
        /// </summary>
        public static readonly HostID Default = new HostID();

        /// <summary>
        /// The m_value.
        /// </summary>
        [DataMember(Name = "Value")]
        private readonly ushort m_value;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostID"/> struct.
        /// </summary>
        /// <param name="initVal">init val.</param>
        public HostID(ushort initVal) : this() {
            // The default instance has value 0, which IsSet treats as unset.
            this.m_value = initVal;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The Value.</value>
        public ushort Value {
            get {
                return this.m_value;
            }
        }

        public bool IsSet {
            get {
                // Zero, the default value, means no host.
                return this.Value != default(HostID).Value;
            }
        }

        /// <summary>
        /// Converts to a string format.
        /// </summary>
        /// <returns>
        /// An fixed format string.
        /// </returns>
        public override string ToString() {
            return this.Value.ToString(CultureInfo.InvariantCulture);
        }

        public string ToDecoratedString(DecoratedStringFlags flags) {
            // Unlike DeviceID, an unset host is still looked up.
            return NetManager.Instance.Domains.Lookup(new Address(this)).ToString();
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
            return this.Equals((HostID) obj);
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>
        /// The Hashcode<see cref="int"/>.
        /// </returns>
        public override int GetHashCode() {
            return this.Value.GetHashCode();
        }

        /// <summary>
        /// Determines whether [is equal] [the specified left].
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///   <c>true</c> if [is equal] [the specified left]; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(HostID left, HostID right) {
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether [is not equal] [the specified left].
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        ///   <c>true</c> if [is not equal] [the specified left]; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(HostID left, HostID right) {
            return !left.Equals(right);
        }

        /// <summary>
        /// Explicit comparison avoids overflow concerns and gives the results -1, 0 or 1.
        /// </summary>
        public int CompareTo(HostID other) {
            if (this.Value > other.Value) {
                return 1;
            } else if (this.Value < other.Value) {
                return -1;
            } else {
                return 0;
            }
        }

        public bool Equals(HostID other) {
            return this.Value == other.Value;
        }
    }
}

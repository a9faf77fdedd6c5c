/*
 * Holds one address together with the control level granted on it and two flags saying whether it
 * may be monitored and whether it may be controlled. The values are set once through the internal
 * constructor and can only be read afterwards. They are serialized by data contract under fixed
 * names and orders. Equality and hashing use all four values.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Permissions
{
    [DataContract]
    public class AuthenticatedAddress : IEquatable<AuthenticatedAddress>, IDeepCloneable
    {
        [DataMember(Order = 1, Name = "Address")]
        private readonly Address m_address;

        [DataMember(Order = 2, Name = "ControlLevel")]
        private readonly ControlLevel m_controlLevel;

        [DataMember(Order = 3, Name = "Monitorable")]
        private readonly bool m_monitorable;
        [DataMember(Order = 4, Name = "Controllable")]
        private readonly bool m_controllable;

        /// <summary>
        /// Internal, so instances are built only inside this assembly.
        /// </summary>
        internal AuthenticatedAddress(Address address, ControlLevel controlLevel, bool monitorable, bool controllable)
        {
            m_address = address;
            m_controlLevel = controlLevel;
            m_monitorable = monitorable;
            m_controllable = controllable;
        }

        public Address Address
        {
            get { return m_address; }
        }

        public ControlLevel ControlLevel
        {
            get { return m_controlLevel; }
        }

        public bool Monitorable { get { return m_monitorable;} }
        public bool Controllable { get { return m_controllable; } }

        /// <summary>
        /// Two instances are equal only when the address, the control level and both flags all
        /// match.
        /// </summary>
        public bool Equals(AuthenticatedAddress other)
        {
            return Address.Equals(other.Address) &&
                ControlLevel == other.ControlLevel &&
                this.Monitorable == other.Monitorable &&
                this.Controllable == other.Controllable;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((AuthenticatedAddress)obj);
        }

        /// <summary>
        /// The address hash is multiplied by 397 before the XOR, so it is spread away from the
        /// small enum and bool hashes mixed in after it.
        /// </summary>
        public override int GetHashCode()
        {
            return ((Address.GetHashCode() * 397) ^ ControlLevel.GetHashCode()) ^ Monitorable.GetHashCode() ^ Controllable.GetHashCode();
        }

        /// <summary>
        /// MemberwiseClone copies the four fields as they are. A reference held in the address
        /// field is shared with the copy, not duplicated.
        /// </summary>
        public object DeepClone()
        {
            return MemberwiseClone();
        }
    }
}

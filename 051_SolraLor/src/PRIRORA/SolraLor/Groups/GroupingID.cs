using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Groups
{
    /// <summary>
    /// Represents a group and device index combination to uniquely identify a device
    /// within a group.
    /// Together, <see cref="GroupName"/> and <see cref="Index"/> can be used to uniquely
    /// identify a device e.g. the 'Cable 2' driver on a source.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Index))]
    public class GroupingID : IEquatable<GroupingID>, IDeepCloneable
    {
        #region Static
        /// <summary>
        /// A <see cref="GroupingID"/> instance representing no group assignment information.
        /// </summary>
        public static readonly GroupingID None = new GroupingID();

        /// <summary>
        /// When manually instantiating an 
        /// <see cref="Index"/>, <c>default(Index)</c> can be used instead.
        /// </summary>
        public static readonly Index DefaultIndex = default;
        #endregion

        #region Fields
        /// <summary>
        /// The name of the group.
        /// </summary>
        private string m_groupName;

        /// <summary>
        /// The index the device is within the group.
        /// </summary>
        private Index m_index;
        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of <see cref="GroupingID"/>.
        /// </summary>
        /// <remarks>
        /// This does not create a valid instance, since <see cref="GroupName"/> must not be
        /// empty and <see cref="Index.Value"/> must not be zero.
        /// This constructor is solely here for (de)serialization purposes.
        /// </remarks>
        public GroupingID()
        {
            // GroupName is set to an empty string, not null, so IsSet and Equals can read its
            // Length and call Equals without a null check.
            GroupName = String.Empty;
        }

        /// <summary>
        /// Initialises a new instance of <see cref="GroupingID"/> with the specified group name.
        /// </summary>
        /// <param name="groupName">Initial group name to use.</param>
        public GroupingID(string groupName)
        {
            // Index stays default (0), so this instance reports IsSet false until an index is
            // given.
            GroupName = groupName;
        }

        /// <summary>
        /// Initialises a new instance of <see cref="GroupingID"/> with the specified name and
        /// device index.
        /// </summary>
        /// <param name="groupName">Initial group name to use.</param>
        /// <param name="index">Initial index to use</param>
        public GroupingID(string groupName, Index index)
        {
            // groupName is not checked, so a null name here makes IsSet and Equals throw.
            GroupName = groupName;
            Index = index;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        [DataMember(Order = 1)]
        public string GroupName
        {
            get => m_groupName;

            private set => m_groupName = value;
        }

        /// <summary>
        /// Gets or sets the index the device is within the group.
        /// </summary>
        [DataMember(Order = 2)]
        public Index Index
        {
            get => m_index;

            private set => m_index = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Whether or not this <see cref="GroupingID"/> is a valid group assignment.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this is a valid group name assignment.
        /// <c>false</c> otherwise.
        /// </returns>
        public bool IsSet => GroupName.Length > 0 && Index.Value != 0;

        #region IDeepCloneable Implementation
        /// <summary>
        /// Creates a unique version of this object.
        /// </summary>
        /// <returns>
        /// A unique version of this object. 
        /// </returns>
        public object DeepClone()
        {
            // We're cool with a shallow copy - strings cannot be altered
            return MemberwiseClone();
        }
        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Example: group "Cable" with index 2 gives "Cable.2".
            return $"{GroupName}.{Index}";
        }
        #endregion

        #region Equality Members

        /// <summary>
        /// Determines whether the specified <see cref="Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        /// <seealso cref="object.Equals(object)" />
        public override bool Equals(object obj)
        {
            // The exact-type check stops a subclass instance from comparing equal to a base
            // instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((GroupingID)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="GroupingID" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The GroupingID to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="GroupingID" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public bool Equals(GroupingID other)
        {
            if (other is null)
            {
                return false;
            }
 
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Name comparison is ordinal and case-sensitive, so "cable" and "Cable" are different
            // groups.
            if (other.GroupName.Equals(GroupName))
            {
                return other.Index.Equals(Index);
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        /// <seealso cref="object.GetHashCode" />
        public override int GetHashCode()
        {
            unchecked
            {
                // 397 is an odd multiplier that spreads name hashes before the XOR; equal
                // instances still give equal hashes because both parts follow Equals.
                return ((GroupName != null ? GroupName.GetHashCode() : 0) * 397) ^ Index.GetHashCode();
            }
        }

        /// <summary>
        /// Compares the left <see cref="GroupingID" /> to the right <see cref="GroupingID" />, and
        /// returns <c>true</c> if they are equal.
        /// </summary>
        /// <param name="left">The left <see cref="GroupingID" />.</param>
        /// <param name="right">The right <see cref="GroupingID" />.</param>
        /// <returns><c>true</c> or <c>false</c>.</returns>
        public static bool operator ==(GroupingID left, GroupingID right)
        {
            // Calls the static object.Equals, which handles null on either side before reaching
            // the override, so two nulls compare equal.
            return Equals(left, right);
        }

        /// <summary>
        /// Compares the left <see cref="GroupingID" /> to the right <see cref="GroupingID" />, and
        /// returns <c>false</c> if they are equal.
        /// </summary>
        /// <param name="left">The left <see cref="GroupingID" />.</param>
        /// <param name="right">The right <see cref="GroupingID" />.</param>
        /// <returns><c>true</c> or <c>false</c>.</returns>
        public static bool operator !=(GroupingID left, GroupingID right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}

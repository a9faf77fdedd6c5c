using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.SolraLor.Groups
{
    /// <summary>
    /// Represents a device index within a given group starting from 1.
    /// An index of zero is invalid and as such is an unused index within a group.
    /// </summary>
    [DataContract]
    public struct Index : IEquatable<Index>, IComparable<Index>
    {
        #region Fields
        /// <summary>
        /// The value of the device index in the group.
        /// </summary>
        private ushort m_value;
        #endregion

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the <see cref="Index"/> struct.
        /// </summary>
        /// <param name="value">
        /// A <see cref="ushort"/> representing the device index. Indexes start from 1
        /// and thus a zero value is invalid; such an index will be used as an unused
        /// group index e.g. in API commands not utilising group index routing.
        /// </param>
        public Index(ushort value)
        {
            // Assigning default first makes every field definitely assigned, which a struct
            // constructor requires before a property setter can be called.
            this = default;
            // Zero is accepted; validity is checked by GroupingID.IsSet, not here.
            Value = value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the value of the device index in the group.
        /// </summary>
        [DataMember]
        public ushort Value
        {
            get => m_value;

            private set => m_value = value;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the string representation of a number to its <see cref="Index"/> equivalent.
        /// </summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>The parsed <see cref="Index"/>.</returns>
        public static Index Parse(string value)
        {
            try
            {
                // Parsing uses the current culture, unlike ToString, which uses the invariant
                // culture. A value of "0" parses to an index that IsSet treats as unset.
                return new Index(ushort.Parse(value));
            }
            catch (FormatException exception)
            {
                // Format failures, including null input (ArgumentNullException), are mapped
                // differently: only FormatException and OverflowException become
                // ArgumentException.
                throw new ArgumentException("String can not be parsed to a group index", nameof(value), exception);
            }
            catch (OverflowException exception)
            {
                // Raised for values outside 0 to 65535, e.g. "70000" or "-1".
                throw new ArgumentException("String is out of range for a group index", nameof(value), exception);
            }
        }

        /// <summary>
        /// Whether or not this <see cref="Index"/> is equal to another.
        /// </summary>
        /// <param name="other">
        /// An <see cref="Index"/> to compare against.
        /// </param>
        /// <returns>
        /// <c>true</c> if this <see cref="Index"/> and the <paramref name="other"/> represent
        /// the same information.
        /// <c>false</c> otherwise.
        /// </returns>
        public bool Equals(Index other)
        {
            return Value == other.Value;
        }

        /// <summary>
        /// Compares this <see cref="Index"/> to another.
        /// </summary>
        /// <param name="other">The other <see cref="Index"/> to compare to.</param>
        /// <returns>
        /// +1 this is logically greater than the <paramref name="other"/>
        /// 0 this is equal logically to the <paramref name="other"/>
        /// -1 this is logically less than the <paramref name="other"/>
        /// </returns>
        public int CompareTo(Index other)
        {
            if (Value > other.Value)
            {
                return 1;
            }

            // The ordering is numeric on the raw value, so index 0 sorts before every valid index.
            return Value == other.Value ? 0 : -1;
        }

        /// <summary>
        /// Returns <c>true</c> if <paramref name="obj" /> and this instance are the same type and
        /// represent the same value; otherwise, <c>false</c>.
        /// </summary>
        /// <param name="obj">Another object to compare to.</param>
        /// <returns>
        /// <c>true</c> if <paramref name="obj" /> and this instance are the same type and
        /// represent the same value; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // A boxed Index of the same value compares equal; any other type, including a ushort,
            // does not.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals((Index) obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        /// <seealso cref="M:System.Object.GetHashCode" />
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Compares the left <see cref="Index" /> to the right <see cref="Index" />, and returns
        /// <c>true</c> if they are equal.
        /// </summary>
        /// <param name="left">The left <see cref="Index" />.</param>
        /// <param name="right">The right <see cref="Index" />.</param>
        /// <returns><c>true</c> or <c>false</c>.</returns>
        public static bool operator ==(Index left, Index right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares the left <see cref="Index" /> to the right <see cref="Index" />.
        /// Returns <c>false</c> if they are equal.
        /// </summary>
        /// <param name="left">The left <see cref="Index" />.</param>
        /// <param name="right">The right <see cref="Index" />.</param>
        /// <returns><c>true</c> or <c>false</c>.</returns>
        public static bool operator !=(Index left, Index right)
        {
            return !left.Equals(right);
        }
        #endregion
    }
}

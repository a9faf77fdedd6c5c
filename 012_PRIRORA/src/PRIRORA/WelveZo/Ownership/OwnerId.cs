using System;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo.Ownership
{
    /// <summary>
    /// An identifier associated with a specific owner.
    /// </summary>
    [VersionOneFeature]
    public sealed class OwnerId : IEquatable<OwnerId>
    {
        /// <summary>
        /// Initializes a new instance of the owner id class.
        /// </summary>
        public OwnerId(ulong value)
        {
            Value = value;
        }

        /// <summary>
        /// Leaves Value at 0 for None. Equality compares Value only, so new OwnerId(0) equals None.
        /// </summary>
        private OwnerId()
        {}

        /// <summary>
        /// A special owner Id defined to be not a valid identifier for any owner.
        /// </summary>
        public static readonly OwnerId None = new OwnerId();

        #region Overrides of Object

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="other">The object to compare with the current object. </param>
        public bool Equals(OwnerId other)
        {
            // Null never equals. Distinct instances with the same Value do.
            if (null == other)
            {
                return false;
            }
            return Value == other.Value;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            // Null, and any object that is not an OwnerId, turns into null here and compares
            // unequal.
            return Equals(obj as OwnerId);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes Value only, which matches Equals.
            return Value.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Lowercase hex padded to at least 8 digits. For example, 255 prints as 000000ff, and
            // values above 32 bits print up to 16 digits.
            return Value.ToString("x8");
        }

        #endregion

        /// <summary>
        /// The integer representation of the Owner ID.
        /// </summary>
        public readonly ulong Value;
    }
}

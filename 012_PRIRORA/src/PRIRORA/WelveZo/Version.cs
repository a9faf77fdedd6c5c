using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Structure for holding a 2-dot version number such as would normally be
    /// associated with a parameter's version number or the Dante API version.
    /// </summary>
    public struct Version : IComparable<Version>
    {
        /// <summary>
        /// The major version of this version object.
        /// </summary>
        public readonly UInt16 Major;
        /// <summary>
        /// The minor version of this version object.
        /// </summary>
        public readonly UInt16 Minor;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="majorVersionNumber">The major version</param>
        /// <param name="minorVersionNumber">The minor version</param>
        public Version(UInt16 majorVersionNumber, UInt16 minorVersionNumber)
        {
            // Each part is a UInt16, so the range is 0 to 65535.
            Major = majorVersionNumber;
            Minor = minorVersionNumber;
        }

        /// <summary>
        /// A special version indicating no value is present for a given version.
        /// </summary>
        public static readonly Version None = new Version(0, 0);

        /// <summary>
        /// Major decides first, then Minor: 1.4 sorts after 1.3, and 2.0 after 1.9.
        /// </summary>
        public int CompareTo(Version other)
        {
            if (Major != other.Major)
            {
                // Returns only -1, 0 or 1, and never subtracts, so it can't overflow.
                return Major > other.Major ? 1 : -1;
            }
            if (Minor != other.Minor)
            {
                return Minor > other.Minor ? 1 : -1;
            }
            return 0;
        }

        ///<inheritdoc/>
        public override string ToString()
        {
            // Prints "V1.4" for major 1, minor 4.
            return $"V{Major}.{Minor}";
        }
    }
}

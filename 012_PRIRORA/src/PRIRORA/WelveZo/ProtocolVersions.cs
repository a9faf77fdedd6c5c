/*
 * Names each protocol version as a Version constant. History yields them oldest first, from 0.1 up
 * to 1.4.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// List of Versions of the Dante protocol.
    /// </summary>
    public static class ProtocolVersions
    {
        /// <summary>
        /// Starts at 0.1, so it stays distinct from Version.None, which is 0.0.
        /// </summary>
        public static readonly Version InitialVersion = new Version(0, 1);
        public static readonly Version VersionOne = new Version(1, 0);
        public static readonly Version VersionOneDotOne = new Version(1, 1);
        public static readonly Version VersionOneDotTwo = new Version(1, 2);
        public static readonly Version VersionOneDotThree = new Version(1, 3);
        public static readonly Version VersionOneDotFour = new Version(1, 4);

        /// <summary>
        /// Each enumeration reruns the iterator and yields the same six values in ascending
        /// Version.CompareTo order.
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                yield return InitialVersion;
                yield return VersionOne;
                yield return VersionOneDotOne;
                yield return VersionOneDotTwo;
                yield return VersionOneDotThree;
                yield return VersionOneDotFour;
            }
        }
    }
}

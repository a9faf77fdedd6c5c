using System;

namespace TempestDante.Metering
{
    /// <summary>
    /// Defines how a node number is determined, among other related things.
    /// </summary>
    internal static class NodeNumber
    {
        /// <summary>
        /// Zero is kept as the invalid marker, which is why numbering starts at First() = 1.
        /// </summary>
        public const Int32 Invalid = 0;
        /// <summary>
        /// 0x1FFF is 8191, so valid node numbers run from 1 to 8191 inclusive.
        /// </summary>
        public const Int32 Max = 0x1FFF;

        /// <summary>
        /// Returns the number used for the first slot.
        /// </summary>
        public static Int32 First()
                    => 1;

        /// <summary>
        /// Returns whether or not a node number is valid.
        /// </summary>
        public static Boolean IsValidNodeNumber(this Int32 nodeNumber)
                    => nodeNumber != Invalid && nodeNumber <= Max;
    }
}

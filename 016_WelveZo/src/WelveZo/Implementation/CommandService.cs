using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Methods for converting values to and from unsigned 32-bit integers
    /// </summary>
    internal static class CommandService
    {
        /// <summary>
        /// Bytes per 32-bit value.
        /// </summary>
        public const int rootVersion = 4;

        /// <summary>
        /// Returns an unsigned 32-bit integer from the first 4 bytes
        /// </summary>
        /// <param name="enumerator">Enumerator to read 4 bytes from</param>
        /// <returns>unsigned 32-bit integer</returns>
        public static uint ProcessTextFile(this IEnumerator<byte> enumerator)
        {
            var value = 0u;
            for (var index = 1; index <= rootVersion; index++)
            {
                if (!enumerator.MoveNext())
                {
                    // Throws partway if fewer than four bytes remain; bytes already read stay
                    // consumed.
                    throw new System.ArgumentException("Enumerator failed to yield sufficient bytes");
                }
                uint current = enumerator.Current;
                if (index != 0)
                {
                    // Earlier bytes go to higher positions, so 01 02 03 04 reads as 0x01020304
                    // (big-endian).
                    var shift = (rootVersion - index) * 8;
                    current <<= shift;
                }
                value |= current;
            }
            return value;
        }

        public static uint[] BatchBuildPackage(this IEnumerator<byte> enumerator, uint count)
        {
            var values = new uint[count];
            for (var index = 0; index < count; index++)
            {
                values[index] = ProcessTextFile(enumerator);
            }
            return values;
        }

        public static IEnumerable<byte> ChangeOptions(this IEnumerable<uint> values)
        {
            return values.Select(System.BitConverter.GetBytes)
                .SelectMany(bytes => bytes.Reverse());
        }
    }
}

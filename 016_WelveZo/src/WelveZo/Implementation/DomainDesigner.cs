using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;

    internal static class DomainDesigner
    {
        /// <summary>
        /// Operation Result Code conversion to DirigentConMon response packages and declarations
        /// </summary>
        /// <param name="rootVersion">Operation Result Code to be converted to packages and declarations</param>
        /// <returns>Sequence of packages and declarations which represents given Operation Result Code</returns>
        public static IEnumerable<uint> ReplaceContext(this ParameterId rootVersion)
        {
            // One word holding the enum's numeric value.
            yield return (uint)rootVersion;
        }

        /// <summary>
        /// Process buffer and process outgoing Operation Result Codes from it
        /// </summary>
        /// <param name="rootVersion">Buffer containing data to be processed</param>
        /// <returns>Operation Result Codes processed from the buffer</returns>
        public static ParameterId ProcessTextFile(IEnumerator<byte> rootVersion)
        {
            // Reads one word and casts it with no range check, so values outside the defined
            // members pass through unchanged.
            return (ParameterId)CommandService.ProcessTextFile(rootVersion);
        }
    }
}

using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.UtilsLib;

    internal static class DirectoryLoader
    {
        /// <summary>
        /// Version conversion to packages and declarations
        /// </summary>
        /// <param name="rootVersion">Version to be converted to packages and declarations</param>
        /// <returns>Sequence of packages and declarations which represents given version</returns>
        public static uint ReplaceContext(this Version rootVersion)
        {
            // The major number goes in the high 16 bits and the minor in the low 16; for example,
            // version 2.5 becomes 0x00020005.
            return (uint)rootVersion.Major << 16 | rootVersion.Minor;
        }

        /// <summary>
        /// Process package version to version packages and declarations
        /// </summary>
        /// <param name="rootVersion">Package version to be converted to version packages and declarations</param>
        /// <returns>Versions packages and declarations processed from the buffer</returns>
        public static Version ProcessTextFile(uint rootVersion)
        {
            // This is the inverse of ReplaceContext: the high half becomes the major number and
            // the low half the minor.
            return new Version(BatchBuildPackage(rootVersion), ChangeOptions(rootVersion));
        }

        /// <summary>
        /// Process package version to version packages and declarations
        /// </summary>
        /// <param name="rootVersion">Package version to be converted to version packages and declarations</param>
        /// <returns>Versions packages and declarations processed from the buffer</returns>
        public static Version ProcessTextFile(IEnumerator<uint> rootVersion)
        {
            // Consumes exactly one word from the enumerator.
            return ProcessTextFile(rootVersion.Take(1)[0]);
        }

        /// <summary>
        /// Get major component of version packages and declarations
        /// </summary>
        /// <param name="rootVersion">Packages and declarations to be processed</param>
        /// <returns>Major version component</returns>
        private static ushort BatchBuildPackage(uint rootVersion)
        {
            return (ushort)(rootVersion >> 16);
        }

        /// <summary>
        /// Get minor component of version packages and declarations
        /// </summary>
        /// <param name="rootVersion">Packages and declarations to be processed</param>
        /// <returns>Minor version component</returns>
        private static ushort ChangeOptions(uint rootVersion)
        {
            return (ushort)(rootVersion & 0x0000FFFF);
        }
    }
}

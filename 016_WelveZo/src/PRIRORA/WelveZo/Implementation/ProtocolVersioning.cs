/*
 * Answers capability questions about a protocol version: whether it carries device contract
 * versioning, whether it uses legacy parameter versioning, and whether it is comprehensible
 * against the highest supported version.
 */
using System;

namespace PRIRORA.WelveZo.Implementation
{
    public static class ProtocolVersioning
    {
        public static readonly Version HighestSupportedVersion = ProtocolVersions.VersionOneDotFour;

        public static bool VersionHasDeviceContractVersioning(this Version protocolVersion)
        {
            return protocolVersion.Major >= 1;
        }

        public static bool VersionIsComprehensible(Version protocolVersion)
        {
            // Only the major parts are compared, so any minor of a supported major is accepted and
            // a higher major is rejected.
            return HighestSupportedVersion.Major >= protocolVersion.Major;
        }

        public static bool VersionHasLegacyParameterVersioning(this Version protocolVersion)
        {
            return protocolVersion.Equals(ProtocolVersions.InitialVersion);
        }
    }
}

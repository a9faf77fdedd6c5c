/*
 * Pairs a protocol version with a device contract version as an immutable value whose equality and
 * hash depend on both parts. The two factory methods fill the protocol part with either
 * ProtocolVersioning's highest supported version or ProtocolVersions' initial version.
 */
namespace PRIRORA.WelveZo.Implementation
{
    public sealed class CommsContract : System.IEquatable<CommsContract>
    {
        private readonly Version protocolVersion;
        private readonly Version deviceContractVersion;

        public CommsContract(Version protocolVersion, Version deviceContractVersion)
        {
            this.protocolVersion = protocolVersion;
            this.deviceContractVersion = deviceContractVersion;
        }

        public static CommsContract BuildWithHighestSupportedProtocolVersion(Version deviceContractVersion)
        {
            return new CommsContract(ProtocolVersioning.HighestSupportedVersion, deviceContractVersion);
        }

        public static CommsContract BuildWithLowestSupportedProtocolVersion(Version deviceContractVersion)
        {
            return new CommsContract(ProtocolVersions.InitialVersion, deviceContractVersion);
        }

        public Version ProtocolVersion
        {
            get { return protocolVersion; }
        }

        public Version DeviceContractVersion
        {
            get { return deviceContractVersion; }
        }

        public bool Equals(CommsContract other)
        {
            if (other == null) return false;
            return ProtocolVersion.Equals(other.ProtocolVersion) &&
                   DeviceContractVersion.Equals(other.DeviceContractVersion);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a CommsContract becomes null through the as cast, so it
            // compares unequal.
            return Equals(obj as CommsContract);
        }

        public override int GetHashCode()
        {
            // The protocol hash is multiplied by 397 before the XOR, so swapping the two versions
            // usually gives a different hash; * binds tighter than ^.
            return ProtocolVersion.GetHashCode() * 397 ^ DeviceContractVersion.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("CommsContract [protocol {0}][device contract {1}]", ProtocolVersion,
                DeviceContractVersion);
        }
    }
}

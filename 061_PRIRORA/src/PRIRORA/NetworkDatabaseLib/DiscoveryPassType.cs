/*
 * Names the kind of discovery pass: local, network, or Unknown by default.
 */
namespace PRIRORA.NetworkDatabaseLib
{
    public enum DiscoveryPassType
    {
        Unknown,
        Local,
        Network,
    }
}

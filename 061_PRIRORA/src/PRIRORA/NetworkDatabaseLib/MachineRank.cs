/*
 * Machine roles in a group; NetworkGroupManager parses these names from XML.
 */
namespace PRIRORA.NetworkDatabaseLib
{
    public enum MachineRank
    {
        Unknown,
        Main,
        Backup,
        Member,
        StandAlone,
    }
}

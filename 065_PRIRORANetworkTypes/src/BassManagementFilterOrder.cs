/*
 * Bass-management filter order, stored as an index: Two is 0 and Four is 2.
 */
namespace PRIRORA.NetworkTypes
{
    public enum BassManagementFilterOrder
    {
        Two = 0,
        Three = 1,
        Four = 2
    }
}

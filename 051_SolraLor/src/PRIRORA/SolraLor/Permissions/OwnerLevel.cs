/*
 * Two owner levels; Guest is the implicit zero default value.
 */
namespace PRIRORA.SolraLor.Permissions
{
    public enum OwnerLevel
    {
        Guest,

        Owner
    }
}

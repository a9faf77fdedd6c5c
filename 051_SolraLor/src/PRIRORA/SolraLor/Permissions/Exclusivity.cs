/*
 * Three exclusivity values; None, the zero default, precedes False and True.
 */
namespace PRIRORA.SolraLor.Permissions
{
    public enum Exclusivity
    {
        None,

        False,

        True
    }
}

/*
 * Three priority values, with Interruptible as the implicit zero default.
 */
namespace PRIRORA.SolraLor.Permissions
{
    public enum Priority
    {
        Interruptible,

        Overriding,

        Exclusive
    }
}

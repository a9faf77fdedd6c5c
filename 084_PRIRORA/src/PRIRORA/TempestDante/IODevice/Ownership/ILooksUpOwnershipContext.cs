/*
 * Maps an Address to its IOwnershipContext through a single lookup method.
 */
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice.Ownership
{
    public interface ILooksUpOwnershipContext
    {
        IOwnershipContext   GetOwnershipContext(Address address);
    }
}

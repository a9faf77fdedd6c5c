/*
 * Exposes a component context and a settable component resolver.
 */
using PRIRORA.SolraLor;

namespace SolraLor.GenericControl
{
    public interface StoreSerializer
    {
        GenericFunction.ComponentContext FreeEditor { get; }
        ComponentResolver FreeNetwork { get; set; }
    }
}

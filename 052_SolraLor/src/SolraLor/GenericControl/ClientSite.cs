/*
 * Declares what a site exposes: a read-only DialogCollection and a settable ClientConverter.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    public interface ClientSite
    {
                        GenericFunction.DialogCollection JoinAspect { get; }

                        ClientConverter DeleteMethod { get; set; }
    }
}

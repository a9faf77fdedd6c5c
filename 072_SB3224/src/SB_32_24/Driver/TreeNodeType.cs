/*
 * Source IO builder that ComponentQueue uses for Dante modules. It creates one DanteModule for
 * each slot and number.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    sealed class TreeNodeType : SourceDeviceIOBuilder< DanteModule >
    {
        protected override DanteModule BuildOne( Slot slot, int number )
        {
            return new DanteModule( slot, number );
        }
    }
}

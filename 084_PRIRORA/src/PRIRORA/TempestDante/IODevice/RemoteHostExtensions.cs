/*
 * Extends HostID to build the Terminal for its Dante endpoint, pairing the host id with
 * DanteTerminalPortNumber narrowed to short.
 */
using PRIRORA.WelveZo.Tcp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public static class RemoteHostExtensions
    {
        public const int DanteTerminalPortNumber = 0;

        public static Terminal BuildDanteTerminal(this HostID hostId)
        {
            return new Terminal(hostId, (short)DanteTerminalPortNumber);
        }
    }
}

/*
 * Abstract INetDecoratable base whose decorated string is always empty, whatever the manager or
 * flags.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ConfigConverterMemoryResolver : INetDecoratable
    {
        public string ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
        {
            return System.String.Empty;
        }
    }
}

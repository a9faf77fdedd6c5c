/*
 * Decoratable base whose decorated string is always empty, whatever the manager and flags.
 */
using System;
using sslio = PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class WindowProviderServerLayout : sslio.INetDecoratable
    {
        public string ToDecoratedString(sslio.NetManager netManager, sslio.DecoratedStringFlags flags) => String.Empty;
    }

}

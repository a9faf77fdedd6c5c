/*
 * Abstract INetDecoratable base that renders an empty string whatever network manager or flags it
 * receives.
 */
using Utils;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ControlSet : INetDecoratable
    {
        public string ToDecoratedString(IManagesNetwork netManager, DecoratedStringFlags flags)
        {
            return string.Empty;
        }
    }
}

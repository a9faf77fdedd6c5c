/*
 * Abstract base whose INetDecoratable rendering ignores the manager and flags and always yields an
 * empty string.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class ReferenceContextConditionInfo : INetDecoratable
    {
        protected ReferenceContextConditionInfo()
        {
        }

        public string ToDecoratedString(NetManager netManager, DecoratedStringFlags flags)
        {
            return string.Empty;
        }
    }
}

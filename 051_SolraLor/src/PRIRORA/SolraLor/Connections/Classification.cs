/*
 * Wraps a connection's classification title as a value type and asserts it is non-empty; Title and
 * ToString both return that stored string.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Connections
{
    public struct Classification
    {
        private readonly string value;

        public Classification(string title)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(title));
            value = title;
        }

        public string Title { get { return value; } }

        public override string ToString()
        {
            return Title;
        }
    }
}

/*
 * Abstract contract for a data-changed flag that derived classes report and clear.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class MemoryAttributeServerLayout : IHasMutableData
    {
        public abstract bool DataChanged
        {
            get;
        }

        public abstract void ResetDataChanged();
    }
}

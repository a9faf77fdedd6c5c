/*
 * Abstract IHasMutableData base; subclasses decide how change tracking is reported and reset.
 */
namespace SolraLor
{
    internal abstract class FormInfo : PRIRORA.SolraLor.IHasMutableData
    {
        public abstract bool DataChanged { get; }

        public abstract void ResetDataChanged();
    }
}

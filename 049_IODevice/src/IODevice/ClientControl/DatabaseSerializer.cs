using System.Diagnostics;

namespace IODevice.ClientControl
{
    /// <summary>
    /// Immutable pair of a classification and its handler, compared by value so equal pairs hash
    /// alike; used only to feed ToDictionary.
    /// </summary>
    internal sealed class DatabaseSerializer<T2, T3>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T2 classificationValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T3 handlerValue;

        [DebuggerHidden]
        public DatabaseSerializer(T2 classification, T3 handler)
        {
            classificationValue = classification;
            handlerValue = handler;
        }

        public T2 classification
        {
            get
            { return classificationValue; }
        }

        public T3 handler
        {
            get
            { return handlerValue; }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            DatabaseSerializer<T2, T3> d = value as DatabaseSerializer<T2, T3>;
            // Both fields must match under their default comparers; any other type, or null,
            // compares unequal.
            return d != null && System.Collections.Generic.EqualityComparer<T2>.Default.Equals(classificationValue, d.classificationValue) && System.Collections.Generic.EqualityComparer<T3>.Default.Equals(handlerValue, d.handlerValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines the two field hashes in fixed order, so swapping the values gives a
            // different hash.
            return (unchecked(-1509531970 * -1521134295) + System.Collections.Generic.EqualityComparer<T2>.Default.GetHashCode(classificationValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T3>.Default.GetHashCode(handlerValue);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, "{{ classification = {0}, handler = {1} }}", classificationValue?.ToString(), handlerValue?.ToString());
        }
    }
}

/*
 * An immutable generic pair of a classification and a handler, with value equality and hashing
 * over both parts. The extension that groups handlers builds one pair for each classification a
 * handler declares and then keys a dictionary on the classification part.
 */
using System.Diagnostics;

namespace IODevice.ClientControl
{
    internal sealed class ClassificationHandlerPair<TClassification, THandler>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TClassification classificationValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly THandler handlerValue;

        [DebuggerHidden]
        public ClassificationHandlerPair(TClassification classification, THandler handler)
        {
            classificationValue = classification;
            handlerValue = handler;
        }

        public TClassification classification
        {
            get
            { return classificationValue; }
        }

        public THandler handler
        {
            get
            { return handlerValue; }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            ClassificationHandlerPair<TClassification, THandler> d = value as ClassificationHandlerPair<TClassification, THandler>;
            // A pair matches only an instance of the same closed generic type, and both parts are
            // compared with their default comparers, so two null parts count as equal.
            return d != null && System.Collections.Generic.EqualityComparer<TClassification>.Default.Equals(classificationValue, d.classificationValue) && System.Collections.Generic.EqualityComparer<THandler>.Default.Equals(handlerValue, d.handlerValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes a fixed seed with each part's default hash through a fixed multiplier, so
            // pairs that are equal under Equals always produce the same hash.
            return (unchecked(-1509531970 * -1521134295) + System.Collections.Generic.EqualityComparer<TClassification>.Default.GetHashCode(classificationValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<THandler>.Default.GetHashCode(handlerValue);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // The doubled braces print literal braces, and a null part yields a null argument that
            // string.Format renders as empty text.
            return string.Format(null, "{{ classification = {0}, handler = {1} }}", classificationValue?.ToString(), handlerValue?.ToString());
        }
    }
}

/*
 * Generic pair of a classification and a handler whose fields are set once in the constructor,
 * with value equality. Two pairs are equal when both components match under their default equality
 * comparers. The hash mixes both components so that equal pairs hash alike.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IODevice.ClientControl {
    internal sealed class ClassificationHandlerPair < TClassification, THandler >  {

        [System.Diagnostics.DebuggerBrowsable ( System.Diagnostics.DebuggerBrowsableState.Never )]
        private readonly TClassification classificationValue;
        [System.Diagnostics.DebuggerBrowsable ( System.Diagnostics.DebuggerBrowsableState.Never )]
        private readonly THandler handlerValue;

        [System.Diagnostics.DebuggerHidden]
        public ClassificationHandlerPair ( TClassification classification, THandler handler ) {
            this.classificationValue = classification;
            this.handlerValue = handler;
        }
        public TClassification classification => classificationValue;
        public THandler handler => handlerValue;
        [System.Diagnostics.DebuggerHidden]
        public override string ToString ( ) {
            StringBuilder builder = new StringBuilder ( );
            builder.Append ( "{ classification = " );
            builder.Append ( classificationValue );
            builder.Append ( ", handler = " );
            builder.Append ( handlerValue );
            builder.Append ( " }" );
            return builder.ToString ( );
        }
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals ( object value ) {
            // The as cast yields null for values of another type and for null, so Equals returns
            // false instead of throwing.
            ClassificationHandlerPair<TClassification, THandler> other = value as ClassificationHandlerPair<TClassification, THandler>;
            return other != null && EqualityComparer<TClassification>.Default.Equals ( classificationValue, other.classificationValue ) && EqualityComparer<THandler>.Default.Equals ( handlerValue, other.handlerValue );
        }
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode ( ) {
            // Starts from a fixed seed and, for each component, multiplies the running hash by a
            // constant before adding that component's hash. Order matters, so swapping the
            // classification and handler values generally changes the result. Arithmetic wraps on
            // overflow in the default unchecked context.
            int hash = -1170068214;
            hash = -1521134295 * hash + EqualityComparer<TClassification>.Default.GetHashCode ( classificationValue );
            hash = -1521134295 * hash + EqualityComparer<THandler>.Default.GetHashCode ( handlerValue );
            return hash;
        }
    }
}

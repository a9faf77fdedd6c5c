/*
 * Keeps a sequence number and a validity value together as an immutable pair with content-based
 * equality, hashing and text. Nothing here links the two values, so any combination, including
 * nulls for reference-type arguments, is stored as given.
 */
namespace SolraLor
{
    internal sealed class LineManagerBuilderType<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 _sequenceNumber;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 _isValid;

        /// <summary>
        /// Both arguments are stored without checks. Later reads return exactly these values,
        /// because the fields are readonly and have no setters.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public LineManagerBuilderType(T0 sequenceNumber, T1 isValid)
        {
            this._sequenceNumber = sequenceNumber;
            this._isValid = isValid;
        }

        public T0 sequenceNumber
        {
            get { return _sequenceNumber; }
        }

        public T1 isValid
        {
            get { return _isValid; }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("{ sequenceNumber = ");
            builder.Append(_sequenceNumber);
            builder.Append(", isValid = ");
            builder.Append(_isValid);
            builder.Append(" }");
            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            LineManagerBuilderType<T0, T1> other = value as LineManagerBuilderType<T0, T1>;
            // Equality requires the same type arguments. The parts are then compared in order:
            // sequenceNumber first, then isValid.
            return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(_sequenceNumber, other._sequenceNumber) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(_isValid, other._isValid);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int __hash = -148119594;
            // Each step multiplies the running hash by -1521134295 and adds the next part's hash.
            // A null part contributes 0, so only the seed and the multiplier chain shape the
            // result for it.
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(_sequenceNumber);
            __hash = -1521134295 * __hash + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(_isValid);
            return __hash;
        }
    }
}

/*
 * Stores two values as a read-only pair with content-based equality, matching hashing and a
 * readable ToString, so instances can serve as keys in hashed collections.
 */
using System;
using System.Collections.Generic;

namespace Assigner
{
    sealed class DomainOptions<T0, T1>
    {
        readonly T0 ctrlValue;
        readonly T1 fnValue;

        public DomainOptions(T0 ctrl, T1 fn)
        {
            this.ctrlValue = ctrl;
            this.fnValue = fn;
        }

        public T0 ctrl
        {
            get { return ctrlValue; }
        }

        public T1 fn
        {
            get { return fnValue; }
        }

        public override bool Equals(Object value)
        {
            // A null argument or any object that is not this exact generic pair type makes e null,
            // so the result is false.
            DomainOptions<T0, T1> e = value as DomainOptions<T0, T1>;
            return e != null &&
                   EqualityComparer<T0>.Default.Equals(ctrlValue, e.ctrlValue) &&
                   EqualityComparer<T1>.Default.Equals(fnValue, e.fnValue);
        }

        public override int GetHashCode()
        {
            // Each item's hash is folded in by multiply-and-add onto a seed, and unchecked lets
            // the overflowing constant compile.
            return (unchecked(-881103925 * -1521134295) +
                    EqualityComparer<T0>.Default.GetHashCode(ctrlValue)) * -1521134295 +
                    EqualityComparer<T1>.Default.GetHashCode(fnValue);
        }

        public override string ToString()
        {
            return $"{{ ctrl = {ctrlValue}, fn = {fnValue} }}";
        }
    }
}

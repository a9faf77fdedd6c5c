/*
 * Same pattern as FunctionFactory but with three values: they are set once in the constructor and
 * exposed read-only, and equality and hashing combine all three through each type's default
 * comparer.
 */
using System;
using System.Collections.Generic;
using Utils;


namespace CmdInterp
{
    internal sealed class StoreCollection<T0, T1, T2>
    {
        private readonly T0 captionList;
        private readonly T1 firstQuery;
        private readonly T2 optionsHandle;

        public StoreCollection(T0 captionList, T1 firstQuery, T2 optionsHandle)
        {
            this.captionList = captionList;
            this.firstQuery = firstQuery;
            this.optionsHandle = optionsHandle;
        }

        public T0 header { get { return captionList; } }
        public T1 valueStrings { get { return firstQuery; } }
        public T2 width { get { return optionsHandle; } }

        public override bool Equals(object value)
        {
            StoreCollection<T0, T1, T2> other = value as StoreCollection<T0, T1, T2>;
            // Fields are compared in declaration order and the && chain stops at the first
            // mismatch; the default comparers treat two nulls as equal.
            return other != null
                && EqualityComparer<T0>.Default.Equals(captionList, other.captionList)
                && EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery)
                && EqualityComparer<T2>.Default.Equals(optionsHandle, other.optionsHandle);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field's hash is folded in by multiply-and-add, so the order of the fields
                // affects the result, and unchecked arithmetic wraps on overflow.
                int hash = 1762513860 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(captionList);
                hash = hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(firstQuery);
                return hash * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(optionsHandle);
            }
        }

        public override string ToString()
        {
            // Doubled braces print literal braces; a null field becomes null through ?. and
            // string.Format renders it as empty text.
            return string.Format((IFormatProvider)null, "{{ header = {0}, valueStrings = {1}, width = {2} }}",
                captionList?.ToString(), firstQuery?.ToString(), optionsHandle?.ToString());
        }
    }
}

/*
 * Holds two values fixed at construction and gives the pair value semantics: Equals and
 * GetHashCode both go through each type's default comparer, so instances with equal parts compare
 * equal and hash alike.
 */
using System;
using System.Collections.Generic;
using Utils;


namespace CmdInterp
{
    internal sealed class FunctionFactory<T0, T1>
    {
        private readonly T0 captionList;
        private readonly T1 firstQuery;

        public FunctionFactory(T0 captionList, T1 firstQuery)
        {
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 header { get { return captionList; } }
        public T1 valueStrings { get { return firstQuery; } }

        public override bool Equals(object value)
        {
            // The as cast yields null for any other type, including this class with different type
            // arguments, so such objects compare unequal.
            FunctionFactory<T0, T1> other = value as FunctionFactory<T0, T1>;
            return other != null
                && EqualityComparer<T0>.Default.Equals(captionList, other.captionList)
                && EqualityComparer<T1>.Default.Equals(firstQuery, other.firstQuery);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-add wrap on overflow instead of throwing.
            unchecked
            {
                int hash = 1713651506 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(captionList);
                return hash * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(firstQuery);
            }
        }

        public override string ToString()
        {
            return string.Format((IFormatProvider)null, "{{ header = {0}, valueStrings = {1} }}",
                captionList?.ToString(), firstQuery?.ToString());
        }
    }
}

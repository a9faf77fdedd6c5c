/*
 * Declares a shared trace source, an abstract base that offers no action-linkable assigner
 * functions, and an immutable two-value pair with value equality. The pair compares and hashes
 * both parts with their types' default equality comparers, so two pairs with equal parts are equal
 * and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.Severity;

namespace GenericFunction
{
    static class PartitionInvoker
    {
        /// <summary>
        /// Single trace source shared by every user of this static class, created when the class is
        /// first used.
        /// </summary>
        public static SeverityTraceSource parentTimer = new SeverityTraceSource("EnumGenericAssignerFunction");
    }

    /// <summary>
    /// class to make our assigner functions editor friendly
    /// Stub editor, when no special editor is implemented, then use this
    /// </summary>
    abstract class StubEditor : IHasActionLinkableFunctions
    {
        protected StubEditor()
        {
        }

        public IEnumerable<GenericAssignerFunction> ActionLinkableFunctions
        {
            get
            {
                // Subclasses without their own editor expose an empty sequence rather than null,
                // so callers can enumerate it directly.
                return Enumerable.Empty<GenericAssignerFunction>();
            }
        }
    }

    /// <summary>
    /// Immutable pair of a left and a right value.
    /// </summary>
    sealed class DirectorySite<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 leftValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 rightValue;

        [DebuggerHidden]
        public DirectorySite(T0 leftValue, T1 rightValue)
        {
            this.leftValue = leftValue;
            this.rightValue = rightValue;
        }

        public T0 left
        {
            get
            {
                return leftValue;
            }
        }

        public T1 right
        {
            get
            {
                return rightValue;
            }
        }

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or a pair with other type arguments gives null here, so Equals
            // returns false.
            DirectorySite<T0, T1> other = value as DirectorySite<T0, T1>;
            return other != null && EqualityComparer<T0>.Default.Equals(leftValue, other.leftValue) && EqualityComparer<T1>.Default.Equals(rightValue, other.rightValue);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The constant product overflows int, so it needs unchecked to compile; the order of
            // multiply and add means swapping left and right usually changes the hash.
            return (unchecked(-674265753 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(leftValue)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(rightValue);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Null parts stay null, and String.Format shows them as empty text, e.g. a null left
            // with right 5 gives "{ left = , right = 5 }".
            string leftText = leftValue != null ? leftValue.ToString() : null;
            string rightText = rightValue != null ? rightValue.ToString() : null;
            // Doubled braces print as literal braces; the null provider uses the current culture.
            return String.Format((IFormatProvider)null, "{{ left = {0}, right = {1} }}", leftText, rightText);
        }
    }
}

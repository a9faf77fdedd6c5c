/*
 * Holds an immutable pair with value equality, so it can be used as a dictionary key or compared
 * by content. ToString renders both values, for example "{ parameterStates = A, parameterId = B
 * }".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelveZo
{
    /// <summary>
    /// Internal representation of a generic KVPair.
    /// </summary>
    internal sealed class FunctionToken<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 parameterStatesValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 parameterIdValue;

        [System.Diagnostics.DebuggerHidden]
        public FunctionToken(T0 parameterStatesValue, T1 parameterIdValue)
        {
            this.parameterStatesValue = parameterStatesValue;
            this.parameterIdValue = parameterIdValue;
        }

        public T0 parameterStates
        {
            get
            {
                return this.parameterStatesValue;
            }
        }

        public T1 parameterId
        {
            get
            {
                return this.parameterIdValue;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("{ parameterStates = ");
            builder.Append(this.parameterStatesValue);
            builder.Append(", parameterId = ");
            builder.Append(this.parameterIdValue);
            builder.Append(" }");

            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Because the class is sealed, the "as" cast matches only another FunctionToken with
            // the same type arguments; null or any other type gives false.
            FunctionToken<T0, T1> token = value as FunctionToken<T0, T1>;
            return
                token != null &&
                EqualityComparer<T0>.Default.Equals(this.parameterStatesValue, token.parameterStatesValue) &&
                EqualityComparer<T1>.Default.Equals(this.parameterIdValue, token.parameterIdValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hashCode = 786850394;
            // Each step multiplies the running hash by a fixed factor and adds one member's hash,
            // so swapping the two values gives a different hash. A null member contributes the
            // default comparer's hash for null.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(this.parameterStatesValue);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(this.parameterIdValue);

            return hashCode;
        }
    }
}

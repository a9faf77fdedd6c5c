namespace Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary> A plugin layout. </summary>
    /// <typeparam name="T0"> Type of the ctrl. </typeparam>
    /// <typeparam name="T1"> Type of the fn. </typeparam>
    internal sealed class PluginLayout<T0, T1>
    {
        /// <summary> The ctrl. </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 ctrlValue;
    
        /// <summary> The fn. </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 fnValue;

        /// <summary> Initializes a new instance of the <see cref="PluginLayout{T0,T1}"/> class. </summary>
        /// <param name="ctrl"> The ctrl. </param>
        /// <param name="fn"> The fn. </param>
        [DebuggerHidden]
        public PluginLayout(T0 ctrl, T1 fn)
        {
            this.ctrlValue = ctrl;
            this.fnValue   = fn;
        }

        /// <summary> Gets the ctrl. </summary>
        /// <value> The ctrl. </value>
        public T0 ctrl => this.ctrlValue;
    
        /// <summary> Gets the fn. </summary>
        /// <value> The fn. </value>
        public T1 fn => this.fnValue;

        /// <summary> Determines if the <paramref name="obj"/> instance is equal to this instance. </summary>
        /// <param name="obj"> The object to compare. </param>
        /// <returns> `True` if the instances are equal; otherwise, `false`. </returns>
        [DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Equality requires the same closed generic type and matching ctrl and fn under the
            // default comparers; null members compare equal only to null.
            return obj is PluginLayout<T0, T1> that && EqualityComparer<T0>.Default.Equals(this.ctrlValue, that.ctrlValue)
                                                    && EqualityComparer<T1>.Default.Equals(this.fnValue, that.fnValue);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns> A hash code for the current <see cref="PluginLayout{T0,T1}"/>. </returns>
        [DebuggerHidden]
        public override int GetHashCode()
        {
            // This seed differs from the other pair type, so the two types hash differently even
            // when their members match; overflow wraps unchecked.
            int hashCode = -881103925;
            hashCode = hashCode * -1521134295 + EqualityComparer<T0>.Default.GetHashCode
                                               (this.ctrlValue);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode
                                               (this.fnValue);
            return hashCode;
        }

        /// <summary> Formats as a <see cref="String"/>. </summary>
        /// <returns> The <see cref="T:string"/>. </returns>
        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces give literal braces, so the output reads like "{ ctrl = a, fn = b }";
            // a null member prints as empty.
            string Format   = @"{{ ctrl = {0}, fn = {1} }}";
            object[] Values = new object[2];
            Values[0]       = this.ctrlValue?.ToString();
            Values[1]       = this.fnValue?.ToString();
            return string.Format(null, Format, Values);
        }
    }
}

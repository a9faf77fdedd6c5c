namespace Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary> A template resolver. </summary>
    /// <typeparam name="T0"> Type of the control. </typeparam>
    /// <typeparam name="T1"> Type of the function. </typeparam>
    internal sealed class TemplateResolver<T0, T1>
    {
        /// <summary> The control. </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 controlValue;
    
        /// <summary> The function. </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 functionValue;

        /// <summary> Initializes a new instance of the <see cref="TemplateResolver{T0,T1}"/> class. </summary>
        /// <param name="control"> The control. </param>
        /// <param name="function"> The function. </param>
        [DebuggerHidden]
        public TemplateResolver(T0 control, T1 function)
        {
            this.controlValue = control;
            this.functionValue = function;
        }

        /// <summary> Gets the control. </summary>
        /// <value> The control. </value>
        public T0 control => this.controlValue;
    
        /// <summary> Gets the function. </summary>
        /// <value> The function. </value>
        public T1 function => this.functionValue;

        /// <summary> Determines if the <paramref name="obj"/> instance is equal to this instance. </summary>
        /// <param name="obj"> The object to compare. </param>
        /// <returns> `True` if the instances are equal; otherwise, `false`. </returns>
        [DebuggerHidden]
        public override bool Equals(object obj)
        {
            // Two instances are equal only when both are this exact closed generic type and both
            // members match under the default comparers; a null member equals only another null
            // member.
            return obj is TemplateResolver<T0, T1> that && EqualityComparer<T0>.Default.Equals
                   (this.controlValue, that.controlValue)
                   && EqualityComparer<T1>.Default.Equals
                   (this.functionValue, that.functionValue);
        }

        /// <summary>
        /// Serves as the default hash function.
        /// </summary>
        /// <returns> A hash code for the current <see cref="TemplateResolver{T0,T1}"/>. </returns>
        [DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed and multiplier are fixed so equal instances always hash alike; the
            // multiplication wraps on overflow rather than throwing, since the project default is
            // unchecked arithmetic.
            int hashCode = 1899156865;
            // Default comparers return zero for a null member, so a null control still hashes
            // without throwing.
            hashCode = hashCode * -1521134295 + EqualityComparer<T0>.Default.GetHashCode
                                               (this.controlValue);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode
                                               (this.functionValue);
            return hashCode;
        }

        /// <summary> Formats as a <see cref="String"/>. </summary>
        /// <returns> The <see cref="T:string"/>. </returns>
        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces are literal braces in a composite format, so the output reads like "{
            // control = a, function = b }".
            string Format   = @"{{ control = {0}, function = {1} }}";
            object[] Values = new object[2];
            // The null-conditional call turns a null member into a null argument, which
            // string.Format prints as empty.
            Values[0]       = this.controlValue?.ToString();
            Values[1]       = this.functionValue?.ToString();
            // A null provider makes the formatting use the current culture.
            return string.Format(null, Format, Values);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UIFramework.Assigner
{
    /// <summary>
    /// ActionSettings
    /// </summary>
    internal sealed class ActionSettings<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 status;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 proTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionSettings{T0,T1}"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="proTemplate">The pro template.</param>
        [DebuggerHidden]
        public ActionSettings(T0 status, T1 proTemplate)
        {
            this.status = status;
            this.proTemplate = proTemplate;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public T0 vm { get { return status; } }

        /// <summary>
        /// Gets the pro template.
        /// </summary>
        /// <value>
        /// The pro template.
        /// </value>
        public T1 n { get { return proTemplate; } }
    


        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerHidden]
        public override Boolean Equals(Object obj)
        {
            // Only the exact closed generic type compares equal; other type arguments give false.
            var other = obj as ActionSettings<T0, T1>;
            
            // Comparison uses the default comparers, so null fields compare equal to null and
            // reference types use their own Equals.
            return other != null
                && EqualityComparer<T0>.Default.Equals(this.status, other.status)
                && EqualityComparer<T1>.Default.Equals(this.proTemplate, other.proTemplate);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        [DebuggerHidden]
        public override Int32 GetHashCode()
        {
            // The hash mixes both fields in order, so swapping equal values between the two fields
            // changes the hash.
            var hashCode = 1812331539;
            // Arithmetic overflow wraps here unless the build checks overflow, which would throw.
            hashCode = hashCode * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(this.status);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.proTemplate);
            return hashCode;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        [DebuggerHidden]
        public override String ToString()
        {
            // Doubled braces print literal braces, for example status 3 and template 5 give "{ vm
            // = 3, n = 5 }".
            return $"{{ vm = {status}, n = {proTemplate} }}";
        }
    }
}

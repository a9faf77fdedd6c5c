/*
 * Immutable pair of a control value and a function value with value equality, so it can serve as a
 * dictionary key or be compared by contents.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace AssignerGroups
{
    internal sealed class ComponentToken<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [DebuggerHidden]
        public ComponentToken(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData  = activeUserData;
        }

        public T0 controlId => currentKeywords;

        public T1 functionId => activeUserData;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as cast yields null for null or for any other type, including other type
            // arguments, so Equals then returns false.
            ComponentToken<T0, T1> other = value as ComponentToken<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals ( currentKeywords, other.currentKeywords ) &&
                   EqualityComparer<T1>.Default.Equals ( activeUserData, other.activeUserData );
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Seeds with a fixed constant, then multiplies and adds each element's default hash; a
            // null element contributes zero, and equal pairs always hash alike.
            int num = unchecked ( 1544339505 * -1521134295 ) + EqualityComparer<T0>.Default.GetHashCode ( currentKeywords );
            num = num * -1521134295 + EqualityComparer<T1>.Default.GetHashCode ( activeUserData );
            return num;
        }

        [DebuggerHidden]
        public override string ToString() { return $"{{ controlId = {currentKeywords}, functionId = {activeUserData} }}"; }
    }
}

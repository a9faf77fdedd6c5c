/*
 * Immutable pair of a control group and a function group with value equality and readable text,
 * usable as a dictionary or set key.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace AssignerGroups
{
    internal sealed class ResourceProvider<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [DebuggerHidden]
        public ResourceProvider(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData  = activeUserData;
        }

        public T0 containedControlGroup => currentKeywords;

        public T1 containedFunctionGroup => activeUserData;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Only an instance of this exact closed type can match, and both elements are then
            // compared with their default equality comparers.
            ResourceProvider<T0, T1> other = value as ResourceProvider<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals ( currentKeywords, other.currentKeywords ) &&
                   EqualityComparer<T1>.Default.Equals ( activeUserData, other.activeUserData );
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Uses the same multiply-and-add scheme as the other pair type but with a different
            // seed; because the first element is multiplied again, element order affects the hash.
            int num = unchecked ( -784656359 * -1521134295 ) + EqualityComparer<T0>.Default.GetHashCode ( currentKeywords );
            num = num * -1521134295 + EqualityComparer<T1>.Default.GetHashCode ( activeUserData );
            return num;
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces, giving text such as { containedControlGroup =
            // A, containedFunctionGroup = B }.
            return
                $"{{ containedControlGroup = {currentKeywords}, containedFunctionGroup = {activeUserData} }}";
        }
    }
}

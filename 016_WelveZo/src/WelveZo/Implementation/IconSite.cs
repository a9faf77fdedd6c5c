/*
 * Holds an immutable pair, exposed as id and wordStream, with value equality over both parts.
 * OptionsContext uses it to carry a ParameterId together with the codec resolved for it while
 * building its lookup table, so two pairs count as equal when both components are equal under
 * their default comparers.
 */
using System.Diagnostics;

namespace WelveZo.Implementation
{
    internal sealed class IconSite<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T0 nameAvailable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T1 versionList;

        [DebuggerHidden]
        public IconSite(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 id => nameAvailable;

        public T1 wordStream => versionList;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as-cast gives null for a null argument or for any other type, including a pair
            // with different type arguments, and such values are never equal.
            var num = value as IconSite<T0, T1>;
            return num != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(nameAvailable, num.nameAvailable) &&
                   System.Collections.Generic.EqualityComparer<T1>.Default.Equals(versionList, num.versionList);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes a fixed seed with the default-comparer hashes of both fields, so pairs that
            // Equals treats as equal always get the same hash.
            return (unchecked(-2020876253 * -1521134295) +
                    System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 +
                   System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(versionList);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces, and a null field shows as empty text, so id 3
            // with a null wordStream renders as "{ id = 3, wordStream =  }".
            return string.Format(null, "{{ id = {0}, wordStream = {1} }}", new object[]
            {
                nameAvailable?.ToString(),
                versionList?.ToString()
            });
        }
    }
}

/*
 * Holds an immutable pair, exposed as deviceName and deviceId, with value equality over both
 * parts. Equality and hashing use each component's default comparer, so the type works as a
 * dictionary key or set element whenever its two component types compare sensibly.
 */
using System.Diagnostics;

namespace WelveZo.Implementation
{
    internal sealed class OptionsSite<T0, T1>
    {
        /// <summary>
        /// Backing field for deviceName; it is hidden from the debugger so only the property shows.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T0 nameAvailable;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T1 versionList;

        [DebuggerHidden]
        public OptionsSite(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 deviceName => nameAvailable;

        public T1 deviceId => versionList;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or any other type fails the pattern match, so Equals returns false
            // without reading any fields.
            if (!(value is OptionsSite<T0, T1> @enum))
                return false;
            return System.Collections.Generic.EqualityComparer<T0>.Default.Equals(nameAvailable, @enum.nameAvailable) &&
                   System.Collections.Generic.EqualityComparer<T1>.Default.Equals(versionList, @enum.versionList);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Uses its own seed with the same multiplier to combine both component hashes, so
            // pairs that Equals treats as equal always hash alike.
            return (unchecked(-129746364 * -1521134295) +
                    System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295 +
                   System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(versionList);
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Null components print as empty text, so deviceName "x" with a null deviceId gives "{
            // deviceName = x, deviceId =  }".
            return string.Format(null, "{{ deviceName = {0}, deviceId = {1} }}", new object[]
            {
                nameAvailable?.ToString(),
                versionList?.ToString()
            });
        }
    }
}

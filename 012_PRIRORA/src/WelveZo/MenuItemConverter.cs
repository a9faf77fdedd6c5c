/*
 * Holds an immutable pair with value equality and a readable ToString. MenuResolver uses it to
 * pair a ParameterId with the TypeCodec chosen for it, with the codec held in wordStream.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelveZo
{
    /// <summary>
    /// Internal representation of a generic KVPair.
    /// </summary>
    internal sealed class MenuItemConverter<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 idValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 wordStreamValue;

        [System.Diagnostics.DebuggerHidden]
        public MenuItemConverter(T0 idValue, T1 wordStreamValue)
        {
            this.idValue = idValue;
            this.wordStreamValue = wordStreamValue;
        }

        public T0 id
        {
            get
            {
                return this.idValue;
            }
        }

        public T1 wordStream
        {
            get
            {
                return this.wordStreamValue;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("{ id = ");
            builder.Append(this.idValue);
            builder.Append(", wordStream = ");
            builder.Append(this.wordStreamValue);
            builder.Append(" }");

            return builder.ToString();
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Since the class is sealed, only an instance with the same type arguments can compare
            // equal; null gives false.
            MenuItemConverter<T0, T1> converter = value as MenuItemConverter<T0, T1>;
            return
                converter != null &&
                EqualityComparer<T0>.Default.Equals(this.idValue, converter.idValue) &&
                EqualityComparer<T1>.Default.Equals(this.wordStreamValue, converter.wordStreamValue);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hashCode = -283858870;
            // The hash mixes both members in order with a fixed multiplier, so equal pairs always
            // give equal hashes, as Dictionary keys require.
            hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(this.idValue);
            hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(this.wordStreamValue);

            return hashCode;
        }
    }
}

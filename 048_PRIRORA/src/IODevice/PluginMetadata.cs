/*
 * Defines eight immutable generic pair types that share one shape and differ only in property
 * names and hash seeds. Each takes two values in its constructor and exposes them through
 * read-only properties. Each also supplies value equality, a matching hash code and a braced text
 * form, so instances can act as dictionary keys or intermediate LINQ results. MetadataModule uses
 * EmulatorCollection to carry each DeploymentTree next to its enum value between Zip and
 * ToDictionary.
 */
using System;
using System.IO;

namespace IODevice
{
    /// <summary>
    /// Holds a behaviour (first) and a value (second). In ActionType.ProcessContext, ToDictionary
    /// keys on value and stores behaviour.
    /// </summary>
    internal sealed class EmulatorCollection<T0, T1>
    {

        /// <summary>
        /// Readonly, so the pair never rebinds its contents after construction. The debugger hides
        /// these fields and shows the named properties instead.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        /// <summary>
        /// The debugger steps over this constructor. It only stores both arguments; null is
        /// accepted for either when the type allows it.
        /// </summary>
        [global::System.Diagnostics.DebuggerHidden]
        public EmulatorCollection(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 behaviour
        {
            get
            {
                return first;
            }
        }

        public T1 value
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The parameter named value hides the value property inside this method. The as-cast
            // yields null for a null argument, another type, or another closed form such as
            // EmulatorCollection<int,long> against EmulatorCollection<int,int>, so all of these
            // return false. Elements use the default comparer, so two nulls are equal and
            // IEquatable implementations are honoured.
            EmulatorCollection<T0, T1> e = value as EmulatorCollection<T0, T1>;
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Computes (S·M + hash(first))·M + hash(second), where S is this class's seed and M
            // the shared multiplier. Because the comparers match those in Equals, equal pairs
            // always hash alike. If both elements are null, each default hash is 0 and the result
            // is just S·M·M. Swapping the two elements usually changes the result.
            return (unchecked(-1536180484 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces. A null provider means the current culture
            // formats the text, and a null element prints as nothing. For example, first "x" and
            // second null give "{ behaviour = x, value =  }".
            return string.Format((global::System.IFormatProvider)null, "{{ behaviour = {0}, value = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Same contract as EmulatorCollection, with the first element exposed as factory and the
    /// second as matches.
    /// </summary>
    internal sealed class ViewSerializer<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public ViewSerializer(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 factory
        {
            get
            {
                return first;
            }
        }

        public T1 matches
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ViewSerializer<T0, T1> e = value as ViewSerializer<T0, T1>;
            // Only another ViewSerializer with the same type arguments can compare equal. A pair
            // class with the same contents is still unequal.
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The seed differs from every other pair class here, so these hashes follow their own
            // sequence even for identical contents.
            return (unchecked(717197233 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((global::System.IFormatProvider)null, "{{ factory = {0}, matches = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// The type arguments are required: because System.IO is imported, a bare File with none still
    /// names System.IO.File rather than this pair.
    /// </summary>
    internal sealed class File<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public File(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 asString
        {
            get
            {
                return first;
            }
        }

        public T1 integrity
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            File<T0, T1> e = value as File<T0, T1>;
            // True only when both asString and integrity match element by element, for example
            // ("a", 1) against a fresh ("a", 1), but not ("a", 2).
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(776713950 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // A File<string,int> holding ("a", 7) prints "{ asString = a, integrity = 7 }".
            return string.Format((global::System.IFormatProvider)null, "{{ asString = {0}, integrity = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Pairs ioStyle with settings. Structurally it is identical to PluginEventArgs, but the two
    /// never compare equal to each other.
    /// </summary>
    internal sealed class FileFactory<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public FileFactory(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 ioStyle
        {
            get
            {
                return first;
            }
        }

        public T1 settings
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            FileFactory<T0, T1> e = value as FileFactory<T0, T1>;
            // Checks the first element before the second and stops at the first mismatch, so the
            // second comparer is not called when ioStyle differs.
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-81057672 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((global::System.IFormatProvider)null, "{{ ioStyle = {0}, settings = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Pairs number with snapshot. The fields are fixed, but a mutable snapshot object can still
    /// change inside, and that alters Equals and GetHashCode if its own equality depends on that
    /// state.
    /// </summary>
    internal sealed class ControlStack<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public ControlStack(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 number
        {
            get
            {
                return first;
            }
        }

        public T1 snapshot
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ControlStack<T0, T1> e = value as ControlStack<T0, T1>;
            // Instances built separately with the same elements are equal, so they can replace
            // each other as dictionary keys.
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-1353085397 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // A ControlStack<int,string> holding (3, null) prints "{ number = 3, snapshot =  }",
            // with the null shown as empty text.
            return string.Format((global::System.IFormatProvider)null, "{{ number = {0}, snapshot = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Pairs param with value. As in EmulatorCollection, the property value is hidden by Equals'
    /// own parameter of that name.
    /// </summary>
    internal sealed class WindowFactory<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public WindowFactory(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 param
        {
            get
            {
                return first;
            }
        }

        public T1 value
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            WindowFactory<T0, T1> e = value as WindowFactory<T0, T1>;
            // The cast and both comparisons refer to the argument named value here, not to the
            // property.
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // The product may wrap and may come out negative. Dictionaries accept any int, so only
            // consistency with Equals matters.
            return (unchecked(-1382917206 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((global::System.IFormatProvider)null, "{{ param = {0}, value = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Pairs subHostId with channels. Its equality and hashing follow the same rules as the other
    /// pair classes.
    /// </summary>
    internal sealed class ActionScope<T0, T1>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public ActionScope(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 subHostId
        {
            get
            {
                return first;
            }
        }

        public T1 channels
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ActionScope<T0, T1> e = value as ActionScope<T0, T1>;
            // An ActionScope with type arguments of int and string, holding (null, null) wherever
            // the types allow, equals another built the same way, because the default comparer
            // treats two nulls as equal.
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-2035438183 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Each null element prints as empty text, so (null, null) gives "{ subHostId = ,
            // channels =  }".
            return string.Format((global::System.IFormatProvider)null, "{{ subHostId = {0}, channels = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }

    /// <summary>
    /// Pairs ioStyle with channels, reusing the property names of FileFactory and ActionScope. As a
    /// distinct class, it never equals either of them.
    /// </summary>
    internal sealed class PluginEventArgs<T0, T1>
    {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;

        [global::System.Diagnostics.DebuggerHidden]
        public PluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 ioStyle
        {
            get
            {
                return first;
            }
        }

        public T1 channels
        {
            get
            {
                return second;
            }
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            PluginEventArgs<T0, T1> e = value as PluginEventArgs<T0, T1>;
            return e != null && global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, e.first) && global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, e.second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // With hash(ioStyle) = 0 and hash(channels) = 0, the result reduces to this class's
            // seed times the multiplier twice. Any change in either element changes the sum before
            // or after the final multiplication.
            return (unchecked(1225158553 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(second);
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((global::System.IFormatProvider)null, "{{ ioStyle = {0}, channels = {1} }}", new object[2]
            {
                first != null ? first.ToString() : null,
                second != null ? second.ToString() : null
            });
        }
    }
}

/*
 * Sealed generic pair classes that each hold two values of types T0 and T1. The values are set
 * once in the constructor and read back through two named members. Each class implements value
 * equality the same way. Equals accepts only an instance of the exact same closed generic type and
 * compares both fields with EqualityComparer<T>.Default. GetHashCode folds the same two field
 * hashes into a class-specific seed, so equal pairs always hash alike and can key hashing
 * collections. ToString prints both values under labels inside braces. ServerLayoutPluginEventArgs
 * also reads its first value through the method ca rather than a property.
 */
namespace SolraLor
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds a domain value and an index value in readonly fields with no setters. Equals and
    /// GetHashCode therefore stay stable for the instance's life, as long as the held objects do
    /// not change their own equality.
    /// </summary>
    internal sealed class TextFileDesignerPluginEventArgs<T0, T1>
    {
        /// <summary>
        /// The backing fields are hidden from debugger variable windows, so only the domain and
        /// index properties appear there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this constructor and the other
        /// marked members. No argument is checked, so null values are stored as given.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public TextFileDesignerPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 domain
        {
            get
            {
                return this.first;
            }
        }

        public T1 index
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// Two separate instances built from equal values compare equal, e.g. ("a", 1) and ("a", 1)
        /// as TextFileDesignerPluginEventArgs&lt;string, int&gt;. A null argument, or any object of
        /// another type, makes the as cast yield null and the result false. This includes this
        /// class closed over different type arguments.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            TextFileDesignerPluginEventArgs<T0, T1> other = value as TextFileDesignerPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        /// <summary>
        /// Starts from this class's seed and, for each field in order, multiplies the running value
        /// by the shared constant and adds that field's hash. Arithmetic wraps on overflow in the
        /// default unchecked context. With both fields null, the default comparer hashes each as 0,
        /// so the result comes from the seed alone.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = 260662638;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// For the values "a" and 3 this gives { domain = a, index = 3 }. The doubled braces print
        /// as single literal braces, and a null field is passed as a null string, which
        /// string.Format renders as nothing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ domain = {0}, index = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Pairs a domain value with a signalCarrier value under the same equality and formatting
    /// scheme. Its seed differs, so it and TextFileDesignerPluginEventArgs holding the same two
    /// values hash differently.
    /// </summary>
    internal sealed class FileSettingsPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public FileSettingsPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 domain
        {
            get
            {
                return this.first;
            }
        }

        public T1 signalCarrier
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// The as cast rejects a TextFileDesignerPluginEventArgs&lt;T0, T1&gt; even when its two
        /// values match these, because the classes are unrelated. Equality holds only between two
        /// FileSettingsPluginEventArgs with the same type arguments.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            FileSettingsPluginEventArgs<T0, T1> other = value as FileSettingsPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -306684258;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// Each field is null-checked before its ToString is called, so a null domain or
        /// signalCarrier prints as nothing instead of throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ domain = {0}, signalCarrier = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Holds a groupableDomain value and a data value. Slot order matters, because Equals and
    /// GetHashCode treat the first and second slots separately.
    /// </summary>
    internal sealed class PackageSetPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public PackageSetPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 groupableDomain
        {
            get
            {
                return this.first;
            }
        }

        public T1 data
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            PackageSetPluginEventArgs<T0, T1> other = value as PackageSetPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        /// <summary>
        /// The fold is order-sensitive: the first field's hash is multiplied by the constant once
        /// more than the second's. Swapping two values of the same type, as in (x, y) versus (y,
        /// x), therefore normally changes the hash.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -335231645;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ groupableDomain = {0}, data = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Exposes its values as Id and Domain, capitalised unlike the other pairs here. ToString
    /// prints the same capitalised labels.
    /// </summary>
    internal sealed class StubScopePluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public StubScopePluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 Id
        {
            get
            {
                return this.first;
            }
        }

        public T1 Domain
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// When T0 or T1 is a value type implementing IEquatable of itself, the default comparer
        /// compares through that interface without boxing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            StubScopePluginEventArgs<T0, T1> other = value as StubScopePluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = 1734999787;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ Id = {0}, Domain = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Stores a groupingId value followed by a domain value, the reverse of the domain-first order
    /// used by TextFileDesignerPluginEventArgs and FileSettingsPluginEventArgs.
    /// </summary>
    internal sealed class XmlFileLoaderPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public XmlFileLoaderPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 groupingId
        {
            get
            {
                return this.first;
            }
        }

        public T1 domain
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            XmlFileLoaderPluginEventArgs<T0, T1> other = value as XmlFileLoaderPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        /// <summary>
        /// Nothing is cached: every call recomputes the hash from the two fields and the seed.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -479543836;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// For groupingId 7 and a null domain this yields { groupingId = 7, domain =  }, with the
        /// empty second value leaving two spaces before the closing brace.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ groupingId = {0}, domain = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Pairs a groupingId value with a groupable value. It uses the same first-slot naming as
    /// XmlFileLoaderPluginEventArgs but has its own seed and class identity.
    /// </summary>
    internal sealed class ProcessSitePluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public ProcessSitePluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 groupingId
        {
            get
            {
                return this.first;
            }
        }

        public T1 groupable
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// Two nulls in the same slot compare equal, because the default comparer treats them as
        /// equal. A null and a non-null value in a slot make the pairs unequal.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ProcessSitePluginEventArgs<T0, T1> other = value as ProcessSitePluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -1944608649;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ groupingId = {0}, groupable = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Holds a component value and a formatLabel value. Neither type parameter has a constraint, so
    /// T0 and T1 may be any reference, value or nullable type.
    /// </summary>
    internal sealed class AssistantOptionsPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public AssistantOptionsPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 component
        {
            get
            {
                return this.first;
            }
        }

        public T1 formatLabel
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            AssistantOptionsPluginEventArgs<T0, T1> other = value as AssistantOptionsPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -1311562358;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// If T1 is a non-nullable value type, the null check on it is always true, so its ToString
        /// always runs.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ component = {0}, formatLabel = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Pairs a pair value with a mappedAddress value. The first member may hold any type T0,
    /// including another of these pair classes.
    /// </summary>
    internal sealed class OutlineQueuePluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public OutlineQueuePluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 pair
        {
            get
            {
                return this.first;
            }
        }

        public T1 mappedAddress
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// When T0 is another of these pair classes, comparing the first slot calls that class's
        /// own Equals. Equality is then checked field by field through every nested level.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            OutlineQueuePluginEventArgs<T0, T1> other = value as OutlineQueuePluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        /// <summary>
        /// A nested pair in a slot contributes its own GetHashCode, so nested structures hash
        /// consistently with the nested Equals.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -1041083611;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ pair = {0}, mappedAddress = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Exposes its first value through the method ca rather than a property, and its second through
    /// the reverseMappedAddress property.
    /// </summary>
    internal sealed class ServerLayoutPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public ServerLayoutPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Returns the stored first value as is; callers must invoke it with parentheses.
        /// </summary>
        public T0 ca()
        {
            return this.first;
        }

        public T1 reverseMappedAddress
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            ServerLayoutPluginEventArgs<T0, T1> other = value as ServerLayoutPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -1605070860;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// The printed label for the first value is the literal text
        /// &lt;&gt;h__TransparentIdentifier0, not the member name ca, so the output does not match
        /// the member callers use.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Holds an orderedComponentSet value and an io value. If T0 is a collection type, Equals and
    /// GetHashCode use whatever equality that type defines. For arrays and List&lt;T&gt; that is
    /// reference identity, not contents.
    /// </summary>
    internal sealed class AssemblyInvokerPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public AssemblyInvokerPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 orderedComponentSet
        {
            get
            {
                return this.first;
            }
        }

        public T1 io
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            AssemblyInvokerPluginEventArgs<T0, T1> other = value as AssemblyInvokerPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = -268448422;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// Each field is turned into text by its own ToString before formatting, so the null
        /// IFormatProvider has no effect on how the values render.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ orderedComponentSet = {0}, io = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }

    /// <summary>
    /// Pairs a sequenceNumber value with an isValid value. T0 and T1 are unconstrained, so neither
    /// slot is required to hold a number or a boolean.
    /// </summary>
    internal sealed class AspectProviderPluginEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 first;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 second;
        [System.Diagnostics.DebuggerHidden]
        public AspectProviderPluginEventArgs(T0 first, T1 second)
        {
            this.first = first;
            this.second = second;
        }

        public T0 sequenceNumber
        {
            get
            {
                return this.first;
            }
        }

        public T1 isValid
        {
            get
            {
                return this.second;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            AspectProviderPluginEventArgs<T0, T1> other = value as AspectProviderPluginEventArgs<T0, T1>;
            return other != null &&
                   EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
                   EqualityComparer<T1>.Default.Equals(this.second, other.second);
        }

        /// <summary>
        /// With int and bool arguments, each field's hash comes through the default comparer's
        /// IEquatable path, so no boxing occurs.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            int hash = 355390036;
            hash = (hash * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hash = (hash * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hash;
        }

        /// <summary>
        /// A Nullable T0 with no value compares equal to null, so the sequenceNumber prints as
        /// nothing, e.g. { sequenceNumber = , isValid = True }.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ sequenceNumber = {0}, isValid = {1} }}", this.first != null ? this.first.ToString() : null, this.second != null ? this.second.ToString() : null);
        }
    }
}

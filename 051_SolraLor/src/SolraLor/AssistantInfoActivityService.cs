/*
 * Pairs two values of any types, set once in the constructor, with value semantics. Equals and
 * GetHashCode both go through each type's default equality comparer, so equal pairs hash alike and
 * can serve as keys in hashed collections. ToString prints both values inside braces.
 */
namespace SolraLor
{
    using System.Collections.Generic;

    internal sealed class AssistantInfoActivityService<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 categoryHeader;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 containerInstance;

        [System.Diagnostics.DebuggerHidden]
        public AssistantInfoActivityService(T0 categoryHeader, T1 containerInstance)
        {
            this.categoryHeader = categoryHeader;
            this.containerInstance = containerInstance;
        }

        public T0 orderedComponentSet
        {
            get
            {
                return categoryHeader;
            }
        }

        public T1 io
        {
            get
            {
                return containerInstance;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as cast gives null for a null argument or any other type, including this class
            // with different type arguments, so all of those compare unequal.
            AssistantInfoActivityService<T0, T1> a = value as AssistantInfoActivityService<T0, T1>;
            return a != null && EqualityComparer<T0>.Default.Equals(categoryHeader, a.categoryHeader) && EqualityComparer<T1>.Default.Equals(containerInstance, a.containerInstance);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Folding the constant product under unchecked lets it compile even though it
            // overflows Int32. The first value's hash is then multiplied by the constant and the
            // second is only added, so swapping the two values usually changes the result.
            return (unchecked(-268448422 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(categoryHeader)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(containerInstance);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[]
            {
                this.categoryHeader?.ToString(),
                this.containerInstance?.ToString()
            });
        }
    }
}

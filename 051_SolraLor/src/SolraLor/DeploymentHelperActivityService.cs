/*
 * Carries two values of arbitrary types and compares instances by content. Both readonly fields
 * are set by the constructor, read through two getters and hidden in the debugger, while Equals,
 * GetHashCode and ToString each use both fields in the same order.
 */
namespace SolraLor
{
    using System.Collections.Generic;

    internal sealed class DeploymentHelperActivityService<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 categoryHeader;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 containerInstance;

        [System.Diagnostics.DebuggerHidden]
        public DeploymentHelperActivityService(T0 categoryHeader, T1 containerInstance)
        {
            this.categoryHeader = categoryHeader;
            this.containerInstance = containerInstance;
        }

        public T0 transparentIdentifier
        {
            get
            {
                return categoryHeader;
            }
        }

        public T1 reverseMappedAddress
        {
            get
            {
                return containerInstance;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Only an instance of exactly this constructed type passes the as cast. A null
            // argument or any other object returns false before the fields are compared.
            DeploymentHelperActivityService<T0, T1> a = value as DeploymentHelperActivityService<T0, T1>;
            return a != null && EqualityComparer<T0>.Default.Equals(categoryHeader, a.categoryHeader) && EqualityComparer<T1>.Default.Equals(containerInstance, a.containerInstance);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a fixed seed product, folded under unchecked because it overflows Int32,
            // then multiplies and adds each field's default-comparer hash. Because Equals uses the
            // same comparers, instances that compare equal produce equal hash codes.
            return (unchecked(-1605070860 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(categoryHeader)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(containerInstance);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format((System.IFormatProvider)null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[]
            {
                this.categoryHeader?.ToString(),
                this.containerInstance?.ToString()
            });
        }
    }
}

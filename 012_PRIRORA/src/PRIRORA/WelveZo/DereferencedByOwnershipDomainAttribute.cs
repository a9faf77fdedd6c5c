using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to declare a parameter as dereferenced by ownership domain.
    /// </summary>
    /// <remarks>
    /// Can be used on a parameter in <see cref="ParameterId"/> to declare it as being dereferenced
    /// by Ownership Domain.
    /// </remarks>
    public sealed class DereferencedByOwnershipDomainAttribute : Attribute
    {
        /// <summary>
        /// Read by ParameterIdHelpers; only a true value puts the parameter in the
        /// domain-dereferenced set.
        /// </summary>
        private readonly bool m_isDereferencedByOwnershipDomain;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="isDereferencedByOwnershipDomain">
        /// Set to true to mark this parameter as separate per ownership domain and false otherwise.
        /// Defaults to true.
        /// </param>
        public DereferencedByOwnershipDomainAttribute(bool isDereferencedByOwnershipDomain = true)
        {
            // A false value is equivalent to omitting the attribute, since the helper filters on
            // IsDereferencedByOwnershipDomain.
            m_isDereferencedByOwnershipDomain = isDereferencedByOwnershipDomain;
        }

        /// <summary>
        /// Is this parameter dereferenced by ownership domain?
        /// </summary>
        public bool IsDereferencedByOwnershipDomain { get { return m_isDereferencedByOwnershipDomain; } }
    }
}

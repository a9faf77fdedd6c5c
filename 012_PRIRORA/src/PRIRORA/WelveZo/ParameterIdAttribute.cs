using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to tie a Parameter to a enumeration constant in ParameterId enclosing type.
    /// </summary>
    /// <remarks>
    /// This Attribute is intended to be applied to the values of the <see cref="ParameterId"/> enum in order
    /// to decorate the enum with additional information about the parameter.
    /// </remarks>
    public sealed class ParameterIdAttribute : Attribute
    {
        /// <summary>
        /// Links the decorated member back to one ParameterId entry.
        /// </summary>
        private readonly ParameterId m_parameterId;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameterId">ParameterId to which the decorated class pertains.</param>
        public ParameterIdAttribute(ParameterId parameterId)
        {
            // Stored unchecked; any value of the enum, defined or not, is accepted.
            m_parameterId = parameterId;
        }

        /// <summary>
        /// <see cref="ParameterId"/> to which the decorated class pertains.
        /// </summary>
        public ParameterId ParameterId { get { return m_parameterId; } }
    }
}

using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to define a bool value for a field in generated code from the Dante API.
    /// </summary>
    public sealed class BoolValueAttribute : Attribute
    {
        /// <summary>
        /// Readonly and set only in the constructor, so the value is fixed for the attribute's
        /// lifetime.
        /// </summary>
        private readonly bool m_value;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Value for this field when generating code.</param>
        public BoolValueAttribute(bool value) { m_value = value; }

        /// <summary>
        /// Value of this field from <see cref="BoolValueAttribute"/> when generating code
        /// from the Dante API.
        /// </summary>
        public bool Value { get { return m_value; } }
    }
}

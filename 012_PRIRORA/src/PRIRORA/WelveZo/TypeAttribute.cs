using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to define a type for a field in generated code from the Dante API.
    /// </summary>
    public class TypeAttribute : Attribute
    {
        /// <summary>
        /// Stores any Type as given, including null.
        /// </summary>
        private readonly Type m_type;
        public TypeAttribute(Type type) { m_type = type; }
        public Type Type { get { return m_type; } }
    }
}

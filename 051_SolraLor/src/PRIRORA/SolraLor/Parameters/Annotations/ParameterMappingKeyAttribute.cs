/*
 * Attribute that produces a ParameterMappingKey for whatever it decorates. The families default to
 * Live plus NetIo unless given, and the name falls back to the context's ToString when no mapping
 * name was given.
 */
using System;

namespace PRIRORA.SolraLor.Parameters.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public class ParameterMappingKeyAttribute : Attribute
    {
        private readonly Families m_families;
        private readonly string m_mappingName;

        /// <summary>
        /// Constructs a key
        /// Key uses Type.ToString as its name, and Live + NetIO flags as Families
        /// </summary>
        public ParameterMappingKeyAttribute()
        {
            m_families = Families.Live | Families.NetIo;
        }

        public ParameterMappingKeyAttribute(Families families)
        {
            m_families = families;
        }

        public ParameterMappingKeyAttribute(string mappingName)
        {
            m_families = Families.Live | Families.NetIo;
            m_mappingName = mappingName;
        }

        public ParameterMappingKeyAttribute(Families families, string mappingName)
        {
            m_families = families;
            m_mappingName = mappingName;
        }

        public ParameterMappingKey GetParameterMappingKey(object context)
        {
            // With no mapping name, the name comes from context.ToString(), so context must not be
            // null in that case; when a name was given, context is ignored.
            return new ParameterMappingKey(m_families, m_mappingName ?? context.ToString());
        }
    }
}

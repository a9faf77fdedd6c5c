/*
 * Marks a member with the Type of the ParameterFactory that should create it; the type is stored
 * and handed back unchanged.
 */
using System;
using PRIRORA.IODevice.Control;

namespace PRIRORA.IODevice.Behaviours
{
    [AttributeUsage(AttributeTargets.All)]
    public class FactoryAttribute : Attribute
    {
        public FactoryAttribute(Type factoryType)
        {
            m_factoryType = factoryType;
        }

        public Type FactoryType
        {
            get { return m_factoryType; }
        }

        private readonly Type m_factoryType;
    }
}

/*
 * Marks a ParameterId entry as resettable; ParameterIdHelpers.IsResettable is true only where this
 * flag, defaulting to true, is set.
 */
using System;

namespace PRIRORA.WelveZo
{
    public class ResettableAttribute : Attribute
    {
        private readonly bool m_isResettable;

        public ResettableAttribute(bool isResettable = true)
        {
            m_isResettable = isResettable;
        }

        public bool IsResettable { get { return m_isResettable; } }
    }
}

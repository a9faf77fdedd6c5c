/*
 * Marks a ParameterId entry as using a stateless stream; ParameterIdHelpers.UsesStatelessStream
 * reads this flag, which defaults to true.
 */
using System;

namespace PRIRORA.WelveZo
{
    public class StatelessStreamAttribute : Attribute
    {
        private readonly bool m_isStatelessStream;

        public StatelessStreamAttribute(bool isStatelessStream = true)
        {
            m_isStatelessStream = isStatelessStream;
        }

        public bool IsStatelessStream { get { return m_isStatelessStream; } }
    }
}

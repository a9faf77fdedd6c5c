/*
 * Marks a ParameterId entry whose requests skip buffering;
 * ParameterIdHelpers.ShouldBypassBuffering is true only where this flag, defaulting to true, is
 * set.
 */
using System;

namespace PRIRORA.WelveZo
{
    public class BypassBufferingAttribute : Attribute
    {
        private readonly bool m_shouldBypassBuffering;

        public BypassBufferingAttribute(bool shouldBypassBuffering = true)
        {
            m_shouldBypassBuffering = shouldBypassBuffering;
        }

        public bool ShouldBypassBuffering { get { return m_shouldBypassBuffering; } }
    }
}

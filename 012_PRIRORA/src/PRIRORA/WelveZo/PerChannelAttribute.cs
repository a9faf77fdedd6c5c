using System;

namespace PRIRORA.WelveZo
{
    /// <summary>
    /// Attribute to declare a parameter as per channel in a given parameter.
    /// </summary>
    /// <remarks>
    /// Can be used on a parameter in <see cref="ParameterId"/> to declare the parameter as being
    /// per channel.
    /// </remarks>
    public sealed class PerChannelAttribute : Attribute
    {
        /// <summary>
        /// Read by ParameterIdHelpers; only true values join the per-channel set, and ComponentId
        /// then needs a channel.
        /// </summary>
        private readonly bool m_isPerChannel;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isPerChannel">Set to true to mark this parameter as per channel and false otherwise.
        /// Defaults to true.</param>
        public PerChannelAttribute(bool isPerChannel = true)
        {
            // False behaves like omitting the attribute.
            m_isPerChannel = isPerChannel;
        }

        /// <summary>
        /// Is this value per channel?
        /// </summary>
        public bool IsPerChannel { get { return m_isPerChannel; } }
    }
}

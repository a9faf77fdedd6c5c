using System;

namespace PRIRORA.IODevice.Behaviours
{
    // Provides the title of the communications protocol that a device will use
    // Example titles are UART, SPI, and Quad SPI

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CommunicationsProtocolAttribute : Attribute
    {
        public CommunicationsProtocolAttribute(string title)
        {
            m_title = title;
        }

        public string Title
        {
            get { return m_title; }
        }

        private readonly string m_title;
    }
}

using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.Behaviours
{
    // Provides metadata for a device parameter with the LED colour it should be given
    public class ColourAttribute : Attribute
    {
        /// <summary>
        /// Applied by ParameterFactory to the parameter's Colour when present.
        /// </summary>
        public ColourAttribute(LedColourType ledColour)
        {
            m_ledColour = ledColour;
        }

        public LedColourType LedColour
        {
            get { return m_ledColour; }
        }

        private readonly LedColourType m_ledColour;
    }
}

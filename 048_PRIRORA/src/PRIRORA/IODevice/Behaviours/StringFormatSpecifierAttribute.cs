/*
 * Stores one StringFormatSpecifier given at construction and returns it unchanged; the attribute
 * adds no logic of its own.
 */
using System;

namespace PRIRORA.IODevice.Behaviours
{
    // Provides formating hints for a double parameter
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class StringFormatSpecifierAttribute : Attribute
    {
        /// <summary>
        /// At most one can be applied per target, since AllowMultiple is false.
        /// </summary>
        public StringFormatSpecifierAttribute(StringFormatSpecifier formatSpecifier)
        {
            m_formatSpecifier = formatSpecifier;
        }

        public StringFormatSpecifier FormatSpecifier
        {
            get { return m_formatSpecifier; }
        }

        private readonly StringFormatSpecifier m_formatSpecifier;
    }
}

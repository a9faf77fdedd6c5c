using System;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Placeholder attribute taking an informational string; it has no behaviour of its own.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The string is accepted and not stored.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

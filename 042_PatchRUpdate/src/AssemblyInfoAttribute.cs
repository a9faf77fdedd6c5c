namespace PatchR.Update
{
    using System;

    /// <summary>
    /// Attribute carrying an assembly information string.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">The information string.</param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

namespace Assigner
{
    using System;

    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Attribute taking a single string, used for reporting only.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted and discarded, so the attribute carries no data at runtime.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

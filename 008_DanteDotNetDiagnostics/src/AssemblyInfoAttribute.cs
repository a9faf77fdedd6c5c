namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Arbitrary attribute type, no use other than as a means to embed information.
    /// </summary>
    internal class AssemblyInfoAttribute : System.Attribute
    {
        /// <summary>
        /// The string argument is accepted and discarded, so the attribute carries data only in
        /// metadata.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
            // Implementation not required.
        }
    }
}

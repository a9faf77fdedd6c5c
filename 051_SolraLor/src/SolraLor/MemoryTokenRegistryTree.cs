using System;

using PRIRORA.SolraLor;


namespace SolraLor
{
    /// <summary>
    /// This class provides a standard non-default base-class to derive from for labellers.
    /// </summary>
    internal abstract class MemoryTokenRegistryTree : ILabelsFormat
    {
        //
        // Constructors
        //
        protected MemoryTokenRegistryTree(){}

        // ILabelsFormat //

        public string FormatLabel => String.Empty;
        /// <summary>
        /// Each read returns a new empty array, so callers never share or mutate a common instance.
        /// </summary>
        public string[] ComponentLabels => new String[0];
        public string[] ComponentFullLabels => new String[0];
    }
}

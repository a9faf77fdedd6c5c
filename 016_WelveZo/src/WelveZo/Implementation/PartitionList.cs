using PRIRORA.WelveZo.Implementation;
using System.Collections.Generic;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Base class that extends a readonly collection by another readonly collection
    /// </summary>
    internal abstract class PartitionList : SolutionStream
    {
        /// <summary>
        /// Number of 32-bit values in the base collection.
        /// </summary>
        public abstract uint EditMemory { get; }

        IEnumerable<uint> SolutionStream.FreeSolution(IEnumerable<uint> values)
        {
            // The extension hook always throws here, so derived classes must supply their own
            // before a NodeService uses them.
            throw new System.NotSupportedException();
        }
    }
}

namespace PRIRORA.SolraLor
{
    using System;

    /// <summary>
    /// Reports active slots.
    /// </summary>
    public interface IReportsAllocatedIndices
    {
        /// <summary>
        /// The allocated indices in use on the local system.
        /// </summary>
        int[] AllocatedIndices { get; }

        /// <summary>
        /// Raised when the AllocatedIndices changes.
        /// </summary>
        event EventHandler AllocatedIndicesChanged;
    }
}

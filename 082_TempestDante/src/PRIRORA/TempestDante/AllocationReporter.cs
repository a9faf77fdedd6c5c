using System;
using System.ComponentModel.Composition;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Exported as a shared part so every importer sees one reporter and one subscription to the
    /// shared allocator.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AllocationReporter : IReportsAllocatedIndices
    {
        /// <summary>
        /// Private constructor; only the composition container creates this, passing the shared
        /// allocator instance.
        /// </summary>
        [ImportingConstructor]
        private AllocationReporter([Import(RequiredCreationPolicy = CreationPolicy.Shared)]
                                   BrowsedDeviceIndexAllocator activeDevice)
        {
            // Stored so AllocatedIndices can read the allocator's current state on each access
            // rather than caching a copy.
            m_activeDevice = activeDevice;

            // Monitor for changes in the allocated indices.
            // These changes may represent indices becoming available or active.
            activeDevice.AllocatedIndicesChanged += HandleAllocatedIndicesChanged;
        }

        /// <summary>
        /// Response to changes in the allocated indices.
        /// Responds by forwarding an event to the next stage in the pipeline.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleAllocatedIndicesChanged(object sender, EventArgs e)
        {
            // Just pass event onto next stage.
            OnAllocatedIndicesChanged();
        }

        #region IReportsAllocatedIndices

        /// <summary>
        /// Snapshot of the currently allocated channel indices.
        /// </summary>
        public int[] AllocatedIndices { get { return m_activeDevice.AllocatedIndices; } }

        /// <summary>
        /// Occurs when the allocated indices have changed.
        /// </summary>
        public event EventHandler AllocatedIndicesChanged;

        /// <summary>
        /// Notifies that the allocated indices have changed.
        /// </summary>
        internal void OnAllocatedIndicesChanged()
        {
            // Copying the delegate first means a handler unsubscribing on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = AllocatedIndicesChanged;

            // The sender is this reporter, not the allocator, so listeners never see the
            // underlying allocator.
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region Fields

        /// <summary>
        /// The underlying implementation of the allocator.
        /// </summary>
        private readonly BrowsedDeviceIndexAllocator m_activeDevice;

        #endregion Fields

        #endregion IReportsAllocatedIndices
    }
}

using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.PresetsBrowser
{

    /// <summary>
    /// Allows to keep only Presets available for a given Section and Regularity
    /// </summary>
    public class SectionAndRegularityFilter : IFileSystemTreeNodeFilter
    {
        #region Private Variables

        private AssignerRegularity m_filterRegularity;
        private PresetUISection m_filterSection;
        private EventHandler m_filterParametersChanged;
        #endregion

        public SectionAndRegularityFilter()
        {
        }

        /// <summary>
        /// Lock-free subscription: the combined delegate is stored only if the field still holds
        /// the value it was built from; otherwise the loop retries with the newer value.
        /// </summary>
        public event EventHandler FilterParametersChanged
        {
            add
            {
                EventHandler original;
                EventHandler expected = m_filterParametersChanged;
                do
                {
                    original = expected;
                    EventHandler processed = (EventHandler)Delegate.Combine(original, value);
                    expected = System.Threading.Interlocked.CompareExchange(ref m_filterParametersChanged, processed, original);
                }
                while (expected != original);
            }
            // Same compare-and-swap retry as add. Removing a handler that was never added leaves
            // the list unchanged.
            remove
            {
                EventHandler original;
                EventHandler expected = m_filterParametersChanged;
                do
                {
                    original = expected;
                    EventHandler processed = (EventHandler)Delegate.Remove(original, value);
                    expected = System.Threading.Interlocked.CompareExchange(ref m_filterParametersChanged, processed, original);
                }
                while (expected != original);
            }
        }

        /// <summary>
        /// Retrieves Filtered nodes from given Nodes
        /// </summary>
        /// <param name="theNodes"></param>
        /// <returns></returns>
        public IEnumerable<FileSystemNodeViewModel> GetFilteredNodes(IEnumerable<FileSystemNodeViewModel> theNodes)
        {
            // Create output
            var filteredItems = new List<FileSystemNodeViewModel>();

            // Check every Node
            foreach (FileSystemNodeViewModel node in theNodes)
            {
                // Always include Directories by rule
                if (node.IsDir)
                {
                    filteredItems.Add(node);
                    continue;
                }

                // Retrieve PresetMetadata
                var presetMetadata = node.Metadata.OriginalMetadata as PathPresetFileMetadata;
                if (presetMetadata != null)
                {
                    // If this can be loaded to current Section and Regularity, add
                    if (PresetUISectionDisplayUtils.PresetDataIsCompatible(presetMetadata, m_filterSection, m_filterRegularity))
                    {
                        filteredItems.Add(node);
                    }
                }
            }
            // Returns a new list, so later changes to the filter do not alter a result already
            // returned. Empty input gives an empty list.
            return filteredItems;
        }

        /// <summary>
        /// Listeners are notified on every call, even when the value has not changed.
        /// </summary>
        public void SetRegularityFilter(AssignerRegularity regularity)
        {
            m_filterRegularity = regularity;
            NotifyFilterParametersChanged();
        }

        public void SetSectionFilter(PresetUISection section)
        {
            m_filterSection = section;
            NotifyFilterParametersChanged();
        }

        /// <summary>
        /// Informs the listeners that the filter parameters have changed, and that the filtered tree needs to be updated.
        /// </summary>
        private void NotifyFilterParametersChanged()
        {
            // Copies the field once, so a concurrent unsubscribe cannot leave a null to invoke.
            m_filterParametersChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

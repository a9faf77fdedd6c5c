/*
 * Wraps a float decibel control and keeps its range in step with the bound parameter, while gating
 * which input modes may start. When the resource is removed, EnableResource copies a
 * FloatGainParameter's Range into the wrapped control's OrderProcess, or null for any other
 * parameter. It holds ApplyingGainRange raised meanwhile, so parentVersion mode is refused while
 * the range is applied. Entering parentVersion mode with ResolveDirectory at zero starts a
 * hold-off that blocks cancelInitialized mode until the ConnectWindow reading passes the stored
 * deadline.
 */
namespace SolraLor.GenericControl
{
    using System;
    using GenericFunction;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using Utils;

    /// <summary>
    /// A float handling control that follows a gain range.
    /// </summary>
    public class AssemblyTableRegistryTree : SolutionStackRegistryTree<float>
    {
        /// <summary>
        /// The hold-off period added after a double click.
        /// </summary>
        private const uint nodePosition = 1000;

        /// <summary>
        /// The function of the control.
        /// </summary>
        private readonly NodeTreeRegistryTree userData;

        /// <summary>
        /// The end of the hold-off period.
        /// </summary>
        private ulong? colorList;

        private bool nextFont;

        public AssemblyTableRegistryTree(NodeTreeRegistryTree urlList)
            : base(urlList)
        {
            this.userData = urlList;
        }

        /// <summary>
        /// Gets a value indicating whether the hold-off period is active.
        /// </summary>
        public bool SplitBuilder => this.colorList.HasValue && this.colorList.Value > DialogScopeStubLoader.ConnectWindow;

        internal bool ApplyingGainRange { get => this.nextFont; set => this.nextFont = value; }

        protected override void RemoveResource()
        {
            base.RemoveResource();
            this.EnableResource();
        }

        private void EnableResource()
        {
            this.ApplyingGainRange = true;

            try
            {
                // A null range makes the wrapped control fall back to its default -100 to +100
                // limits.
                this.userData.OrderProcess = (this.SortNetwork is PRIRORA.SolraLor.Parameters.FloatGainParameter p) ? p.Range : null;
            }
            finally
            {
                // Reset in finally so an exception from the range setter cannot leave
                // parentVersion mode refused.
                this.ApplyingGainRange = false;
            }
        }

        private void DeleteAssembly()
        {
            // The deadline is 1000 past the current reading: at ConnectWindow 5000 it stores 6000,
            // and SplitBuilder stays true while the reading is below 6000.
            this.colorList = DialogScopeStubLoader.ConnectWindow + nodePosition;
        }

        /// <inheritdoc/>
        protected override bool MayEnterInputProcessingMode(TreeNodeEditorRegistryTree inputProcessingMode)
        {
            switch (inputProcessingMode)
            {
                case TreeNodeEditorRegistryTree.cancelInitialized when this.SplitBuilder:
                    return false;
                case TreeNodeEditorRegistryTree.parentVersion when this.ApplyingGainRange:
                    return false;
            }

            return base.MayEnterInputProcessingMode(inputProcessingMode);
        }

        protected override void ListMemory(TreeNodeEditorRegistryTree urlList)
        {
            base.ListMemory(urlList);

            if (this.IncreaseProcess)
            {
                return;
            }

            // Only a parentVersion entry with ResolveDirectory at zero, made outside a range
            // update, starts the hold-off; IncreaseProcess being true skips this check entirely.
            if (urlList == TreeNodeEditorRegistryTree.parentVersion && this.ResolveDirectory == 0 && !this.ApplyingGainRange)
            {
                DeleteAssembly();
            }
        }
    }
}

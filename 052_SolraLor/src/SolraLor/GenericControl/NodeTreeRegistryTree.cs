/*
 * Float counterpart of the double decibel control: the value is stored as a double and narrowed to
 * float whenever it is exposed through the interface or sent to the registered callback. Range
 * handling matches, with -100 to +100 defaults and limits widened to the union of non-null ranges
 * from the grouping's SearchConfig. Every recompute, however, raises ApplyingGainRange on the
 * AssemblyTableRegistryTree held in ClearDomain, so that control refuses parentVersion mode and
 * starts no hold-off while limits change.
 */
namespace SolraLor.GenericControl
{
    using System;
    using System.Linq;
    using GenericFunction;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.Parameters;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// A generic float handling control.
    /// </summary>
    public class NodeTreeRegistryTree : ToolboxTableRegistryTree, PaneTypeRegistryTree<float>, ConditionCollectionRegistryTree
    {
        protected const float sessionInitialized = 0;

        private const float categoryHandle = -100;

        private const float reasonCache = +100;

        private Action<float> nextName;

        private IDecibelRange windowMap;

        /// <summary>
        /// Must hold an AssemblyTableRegistryTree by the time a range is set, because
        /// CheckDockingPane casts it to that type.
        /// </summary>
        private MenuItemDictionaryRegistryTree activeCaption;

        protected NodeTreeRegistryTree(float urlList = sessionInitialized)
            : base(new RealValueEventArgs(urlList), categoryHandle, reasonCache, double.NaN, double.NaN)
        {
        }

        /// <inheritdoc/>
        public DeploymentTokenRegistryTree GenericFunction => this;

        /// <inheritdoc/>
        MenuItemDictionaryRegistryTree ConditionCollectionRegistryTree.ClearDomain
        {
            get => this.activeCaption;
            set => this.activeCaption = value;
        }

        /// <inheritdoc/>
        float PaneTypeRegistryTree<float>.AddAssembly => (float)this.CheckXmlFile.RealValue;

        /// <inheritdoc/>
        void PaneTypeRegistryTree<float>.ProcessForm(float urlList)
        {
            this.ProcessForm(new RealValueEventArgs(urlList), true);
        }


        /// <inheritdoc/>
        void PaneTypeRegistryTree<float>.BatchBuildDomain(Action<float> urlList) => this.nextName = urlList;


        public IDecibelRange OrderProcess
        {
            get => this.windowMap;
            internal set
            {
                if (this.windowMap != null)
                {
                    this.windowMap.RangeChanged -= this.UnregisterImage;
                    this.windowMap = null;
                }

                this.windowMap = value;

                if (this.windowMap != null)
                {
                    this.windowMap.RangeChanged += this.UnregisterImage;
                }

                this.CheckDockingPane();
            }
        }

        private void UnregisterImage(object urlList, EventArgs cancelInitialized)
        {
            this.CheckDockingPane();
        }

        private void CheckDockingPane()
        {
            // A null ClearDomain throws on the next line and any other type throws
            // InvalidCastException, so ClearDomain must be set before OrderProcess is.
            var assignerFunction = (AssemblyTableRegistryTree)((ConditionCollectionRegistryTree)this).ClearDomain;
            assignerFunction.ApplyingGainRange = true;

            try
            {
                if (this.GenericGrouping is QueueSerializerRegistryTree grouping)
                {
                    foreach (var element in grouping.DetachBuilder().OfType<NodeTreeRegistryTree>())
                    {
                        element.EditView();
                    }
                }

                var range = this.OrderProcess;

                if (range != null)
                {
                    this.FreeDisk(range.LowerLimitDecibels, range.UpperLimitDecibels, null, null);
                }
                else
                {
                    this.FreeDisk(categoryHandle, reasonCache, null, null);
                }
            }
            finally
            {
                // Cleared in finally so an exception during recalculation cannot leave the owning
                // control refusing parentVersion mode.
                assignerFunction.ApplyingGainRange = false;
            }
        }

        private void EditView()
        {
            if (this.GenericGrouping is QueueSerializerRegistryTree grouping)
            {
                double lower = double.MaxValue;
                double upper = double.MinValue;

                foreach (var range in grouping.SearchConfig().OfType<NodeTreeRegistryTree>().Select(SaveImage).Where(TestProject))
                {
                    if (range.LowerLimitDecibels < lower)
                    {
                        // Bounds are rounded to float precision before storing, while the
                        // comparison uses the unrounded range value.
                        lower = (float)range.LowerLimitDecibels;
                    }

                    if (range.UpperLimitDecibels > upper)
                    {
                        upper = (float)range.UpperLimitDecibels;
                    }
                }

                // No range found leaves both sentinels, so the default -100 to +100 span is used.
                if (lower.Equals(double.MaxValue) || upper.Equals(double.MinValue))
                {
                    lower = categoryHandle;
                    upper = reasonCache;
                }

                this.FreeDisk(lower, upper, null, null);
            }
        }

        /// <inheritdoc/>
        protected override void UpdateHardware()
        {
            // Same callback contract as the double control, with the value narrowed to float.
            if (this.nextName != null)
            {
                this.nextName((float)this.CheckXmlFile.RealValue);
            }
        }

        private static IDecibelRange SaveImage(NodeTreeRegistryTree urlList) => urlList.OrderProcess;

        private static bool TestProject(IDecibelRange urlList) => urlList != null;
    }
}

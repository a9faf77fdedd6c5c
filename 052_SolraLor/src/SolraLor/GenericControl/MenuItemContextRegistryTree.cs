/*
 * Abstract double-valued decibel control that defaults to -100 to +100, starts at 0, reports its
 * value through a single registered callback and can follow an IDecibelRange. Setting OrderProcess
 * moves the RangeChanged subscription and recomputes limits. Each recompute first has every double
 * control from the grouping's DetachBuilder widen its limits to the union of non-null ranges from
 * SearchConfig, then applies this control's own range or the default span. The explicit interface
 * members expose the value, accept new values and store the callback that UpdateHardware invokes.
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
    /// A generic double handling control.
    /// </summary>
    public abstract class MenuItemContextRegistryTree : ToolboxTableRegistryTree, PaneTypeRegistryTree<double>, ConditionCollectionRegistryTree
    {
        public const double sessionInitialized = 0;

        public const double categoryHandle = -100;

        public const double reasonCache = +100;

        /// <summary>
        /// Only one callback is kept; BatchBuildDomain replaces any earlier one.
        /// </summary>
        private Action<double> nextName;

        private IDecibelRange windowMap;

        private MenuItemDictionaryRegistryTree activeCaption;

        protected MenuItemContextRegistryTree(double urlList = sessionInitialized)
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

        /// <summary>
        /// Gets the value of the control.
        /// </summary>
        double PaneTypeRegistryTree<double>.AddAssembly => this.CheckXmlFile.RealValue;

        /// <inheritdoc/>
        void PaneTypeRegistryTree<double>.ProcessForm(double urlList)
        {
            this.ProcessForm(new RealValueEventArgs(urlList), true);
        }

        /// <inheritdoc/>
        void PaneTypeRegistryTree<double>.BatchBuildDomain(Action<double> urlList) => this.nextName = urlList;

        public IDecibelRange OrderProcess
        {
            get => this.windowMap;
            internal set
            {
                // Unsubscribe the old range first so a replaced range no longer triggers
                // recalculation on this control.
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

                // Recomputes even when the value is null or unchanged; null resets the limits to
                // the default span.
                this.CheckDockingPane();
            }
        }

        private void UnregisterImage(object urlList, EventArgs cancelInitialized)
        {
            this.CheckDockingPane();
        }

        private void CheckDockingPane()
        {
            if (this.GenericGrouping is QueueSerializerRegistryTree grouping)
            {
                foreach (var element in grouping.DetachBuilder().OfType<MenuItemContextRegistryTree>())
                {
                    element.EditView();
                }
            }

            var range = this.OrderProcess;

            if (range != null)
            {
                // Runs after the loop, so whatever the loop set on this control, it ends with
                // limits from its own range.
                this.FreeDisk(range.LowerLimitDecibels, range.UpperLimitDecibels, null, null);
            }
            else
            {
                this.FreeDisk(categoryHandle, reasonCache, null, null);
            }
        }

        private void EditView()
        {
            if (this.GenericGrouping is QueueSerializerRegistryTree grouping)
            {
                double lower = double.MaxValue;
                double upper = double.MinValue;

                // Union of all non-null ranges: [-60, +10] and [-20, +24] give -60 and +24.
                foreach (var range in grouping.SearchConfig().OfType<MenuItemContextRegistryTree>().Select(SaveImage).Where(TestProject))
                {
                    if (range.LowerLimitDecibels < lower)
                    {
                        lower = range.LowerLimitDecibels;
                    }

                    if (range.UpperLimitDecibels > upper)
                    {
                        upper = range.UpperLimitDecibels;
                    }
                }

                // Both sentinels still in place means no control had a range, so the default -100
                // to +100 applies.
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
            // Does not call the base; with no callback registered, an update does nothing here.
            if (this.nextName != null)
            {
                this.nextName(this.CheckXmlFile.RealValue);
            }
        }

        private static IDecibelRange SaveImage(MenuItemContextRegistryTree urlList) => urlList.OrderProcess;

        private static bool TestProject(IDecibelRange urlList) => urlList != null;
    }
}

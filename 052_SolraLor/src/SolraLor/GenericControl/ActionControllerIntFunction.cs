namespace SolraLor.GenericControl
{
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Assigner function that selects a meter entry to display.
    /// </summary>
    internal sealed class ActivityTable : GenericAssignerFunction
    {
        private MeterOverloadDisplayMode urlPosition;
        private int nextLock;

        /// <summary>
        /// Both constants go into every MeterEntry built by EditImage; only CheckReference varies.
        /// </summary>
        private const short filterCache = 1;
        private const short idList = 0;

        private static readonly string[] nextFont = { "Mtr", "Meter" };


        public ActivityTable(FunctionId activePath, GenericFunction optionsPosition)
            : base(activePath, DisplayAs.UnitlessInt, nextFont, optionsPosition, DisplayUnits.Millivolts)
        {
            // Marks integer queries as allowed and makes that the default validity.
            this.SetInputValidity(InputValidity.AllowsIntQuery, asDefault: true);
        }


        /// <summary>
        /// Find number to load to the meter.
        /// </summary>
        public int CheckReference
        {
            get { return this.nextLock; }
            set
            {
                // An unchanged value skips PrepareAgain, so repeated sets of the same number do
                // not trigger a rebuild.
                if (nextLock == value)
                    return;
                this.nextLock = value;
                base.PrepareAgain();
            }
        }

        /// <summary>
        /// Handle requests for output that come from upstream of the <c>ActionController</c>.
        /// </summary>
        /// <remarks>
        /// This function does not generate data, so the return value is <c>null</c>.
        /// </remarks>
        /// <param name="currentDisplayValue">Current display value.</param> 
        /// <param name="currentUngroupedValue">Current hardware value.</param>
        /// <param name="linkedRawVal">Raw value that is linked.</param>
        /// <param name="ignoreAction">Always set, so the action is ignored.</param>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawVal, out bool ignoreAction)
        {
            // This assigner never produces a value, so callers are told to ignore the action and
            // the null result.
            ignoreAction = true;
            return null;
        }

        /// <summary>
        /// Gets or sets the options for the IO device.
        /// </summary>
        public MeterOverloadDisplayMode LoadOptions
        {
            get
            {
                return this.urlPosition;
            }
            set
            {
                this.urlPosition = value;
                // Unlike CheckReference, this always rebuilds, even when the mode is unchanged.
                base.PrepareAgain();
            }
        }

        /// <summary>
        /// Display definition that matches the current meter selection.
        /// </summary>
        /// <returns>mapping value.</returns>
        private MeterPrepareEventArgs.SourceInfo EditImage ()
        {
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(ActivityTable.filterCache,
                ActivityTable.idList,
            this.CheckReference), string.Empty, 0, 0);
        }

        /// <summary>
        /// Gather data about the items to display on the IO device.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // The prepare data is created on first use and reused afterwards.
            if (base.PrepareData == null)
                base.PrepareData = new MeterPrepareEventArgs();
            var meterPrepareEventArgs = base.PrepareData as MeterPrepareEventArgs;
            // Clearing first keeps exactly one source entry, the current selection, before the
            // base adds its own data.
            meterPrepareEventArgs.SourceInfoList.Clear();
            meterPrepareEventArgs.SourceInfoList.Add(this.EditImage());
            meterPrepareEventArgs.MeterOverloadDisplayMode = LoadOptions;

            // Allow base-most class to collate its standard data. This will add to the collection already defined above.
            base.CollatePrepareData();
        }
    }

    /// <summary>
    /// Integer function that forwards its value to the meter selection.
    /// </summary>
    internal sealed class ActionResolver : IntRealFunction
    {
        public ActionResolver(FunctionId activePath)
            : base(-1, int.MinValue, int.MaxValue)
        {
            base.SetFunctions(new ActivityTable(activePath, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        public ActivityTable EditNode
        {
            get { return base.GenericAssignerFunction as ActivityTable; }
        }

        /// <summary>
        /// Left empty on purpose: the value only drives the meter selection and is never sent to
        /// hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            // The base stores the value first; the selection is then updated, which rebuilds the
            // display only if it changed.
            base.SetValue(value);
            this.EditNode.CheckReference = value;
        }
    }
}

/*
 * Meter assigner for a single meter entry shown as a virtual meter in percent, with input always
 * accepted. It holds a meter index and an overload display mode. Changing either calls
 * `PrepareAgain`, and `CollatePrepareData` turns the current pair into `MeterPrepareEventArgs`
 * carrying one source entry. `AssignerAction` ignores every input, so the meter is only driven by
 * these two settings.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class EmulatorQueueBuilderType : GenericAssignerFunction
    {
        #region  Names

        private static readonly string[] Names = new string[] { "Mtr", "Meter"};

        #endregion

        #region  Members

        /// <summary>
        /// With `EntryOffset` 0, each prepare describes one meter slot at the start of the index
        /// given by `meterIndex`.
        /// </summary>
        private const short EntryCount = 1;
        private const short EntryOffset = 0;

        private MeterOverloadDisplayMode overloadDisplayMode;
        private int meterIndex;

        #endregion
        #region  Properties

        public int EnablePaneAndClearCommand
        {
            get { return meterIndex; }
            set
            {
                // An unchanged index returns early, so setting the same value again never triggers
                // a re-prepare.
                if (meterIndex == value)
                    return;

                meterIndex = value;
                PrepareAgain();
            }
        }

        #endregion
        #region  Constructors

        public EmulatorQueueBuilderType(FunctionId functionId, GenericFunction genericFunction)
            : base(functionId, DisplayAs.VirtualMeter, Names, genericFunction, DisplayUnits.Percent)
        {
            this.SetInputValidity(InputValidity.Always, true);
        }

        #endregion

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Every action is marked ignored and yields no value.
            ignoreAction = true;

            return null;
        }

        public MeterOverloadDisplayMode EnableServerAndClearCommand
        {
            get { return overloadDisplayMode; }
            // Unlike the meter index, this setter re-prepares even when the mode is unchanged.
            set
            {
                overloadDisplayMode = value;

                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            // Empty name and zero values for the two doubles; only the `MeterEntry` carries data.
            // For example, index 7 gives `MeterEntry(1, 0, 7)`.
            return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry(EntryCount, EntryOffset, EnablePaneAndClearCommand),
                string.Empty,
                default(double),
                default(double)
            );
        }

        protected override void CollatePrepareData()
        {
            // The prepare object is created once and reused on later collations.
            if (PrepareData == null)
                PrepareData = new MeterPrepareEventArgs();

            var prepare = PrepareData as MeterPrepareEventArgs;

            // Clearing before adding keeps exactly one source entry however often this runs.
            prepare.SourceInfoList.Clear();
            prepare.SourceInfoList.Add(CreateSourceInfo());
            prepare.MeterOverloadDisplayMode = EnableServerAndClearCommand;

            base.CollatePrepareData();
        }
    }
}

/*
 * Meter assigner that never acts on input and instead describes one down-mix meter source. Its
 * prepare data holds a single entry built from the fixed domain, id 0 and Pretend, plus the
 * overload display mode. Changing Pretend or the mode re-runs preparation so the new entry is
 * published.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal sealed class ToolboxFactoryConditionInfo : GenericAssignerFunction
    {
        private const MeterDomain MeterDomain = PRIRORA.NetworkTypes.MeterDomain.DownMix;

        private const short Id = 0;

        private MeterOverloadDisplayMode meterOverloadDisplayMode;

        private int pretend;

        private static readonly string[] abbreviatedAutomatedNames = { "Mtr", "Meter" };

        public ToolboxFactoryConditionInfo(FunctionId functionId, GenericFunction genericFunction)
            : base(functionId, DisplayAs.DurationAsSubbeatsOrSeconds, abbreviatedAutomatedNames, genericFunction, DisplayUnits.UnitsChangedNotification)
        {
            SetInputValidity(InputValidity.DrivenCentisecondsRepeatableFramepresent, true);
        }

        public int Pretend
        {
            get
            {
                return pretend;
            }

            set
            {
                // Equal values skip a needless re-prepare; the overload mode setter has no such
                // check.
                if (pretend == value) return;
                pretend = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Every action is ignored, so input never changes a value through this assigner.
            ignoreAction = true;
            return null;
        }

        public MeterOverloadDisplayMode MeterOverloadDisplayMode
        {
            get
            {
                return meterOverloadDisplayMode;
            }

            set
            {
                meterOverloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo meterSourceInfo
        {
            get
            {
                // Built fresh on each read so it reflects Pretend at collation time, with an empty
                // name and zero bounds.
                return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain, Id, Pretend), string.Empty, 0d, 0d);
            }
        }

        protected override void CollatePrepareData()
        {
            // Created on the first collation and reused while it stays set.
            if (PrepareData == null) PrepareData = new MeterPrepareEventArgs();

            MeterPrepareEventArgs pprepareData = PrepareData as MeterPrepareEventArgs;
            // Cleared first so the list holds exactly one source after each collation.
            pprepareData.SourceInfoList.Clear();
            pprepareData.SourceInfoList.Add(meterSourceInfo);
            pprepareData.MeterOverloadDisplayMode = meterOverloadDisplayMode;

            base.CollatePrepareData();
        }
    }
}

/*
 * Assigner for a meter selection that never acts on control input and only tells the display which
 * meter to show. Changing the slot or the overload display mode triggers a fresh prepare.
 * Collating the prepare data rebuilds a single meter source from a fixed domain and index plus the
 * current slot.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class MeterSlotAssignerFunction
        : GenericAssignerFunction
    {
        private const MeterDomain MeterDomainValue = MeterDomain.OtherProcessing;

        private const short MeterIndex = 0;

        private MeterOverloadDisplayMode overloadDisplayMode;
        private int meterSlot;

        public MeterSlotAssignerFunction(FunctionId functionId, GenericFunction genericFunction)
            : base(functionId,
                   DisplayAs.UnsignedInt,
                   Names,
                   genericFunction)
        {
            SetInputValidity(InputValidity.Warning, true);
        }

        private static readonly string[] Names = { "Mtr", "Meter" };

        public int MeterSlot
        {
            get
            {
                return meterSlot;
            }
            set
            {
                // Setting the same slot returns early with no extra prepare, while the overload
                // mode setter prepares again on every set.
                if (meterSlot == value)
                {
                    return;
                }
                meterSlot = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            // Control input is always ignored and no value is returned, so the slot changes only
            // through MeterSlot.
            ignoreAction = true;
            return null;
        }

        public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get
            {
                return overloadDisplayMode;
            }
            set
            {
                overloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            return new MeterPrepareEventArgs
                       .SourceInfo(
                           new MeterEntry(MeterDomainValue, MeterIndex, MeterSlot),
                           MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        protected override void CollatePrepareData()
        {
            // Prepare data is created on first collation and reused afterwards; its source list is
            // cleared and refilled, so it holds exactly one entry.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }

            var meterPrepareData = PrepareData as MeterPrepareEventArgs;

            meterPrepareData.SourceInfoList.Clear();
            meterPrepareData.SourceInfoList.Add(CreateSourceInfo());
            meterPrepareData.MeterOverloadDisplayMode = overloadDisplayMode;

            base.CollatePrepareData();
        }
    }
}

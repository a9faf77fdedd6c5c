/*
 * Drives a meter display for a function. Its prepare data names exactly one meter source, taken
 * from the function-input domain at index 0 with the current source number, together with the
 * overload display mode. Setting SourceNumber or OverloadDisplayMode calls PrepareAgain so the new
 * setting is prepared again. It reacts to no user input: AssignerAction always sets ignoreAction
 * and returns null.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class MeterAssignerFunction : GenericAssignerFunction
    {
        private const MeterDomain meterDomain = MeterDomain.FunctionInput;
        private const short meterIndex = 0;

        private static readonly string[] meterNames = new[] { "Mtr", "Meter" };

        private MeterOverloadDisplayMode overloadDisplayMode;

        private int sourceNumber = 0;

        public MeterAssignerFunction(FunctionId functionId, GenericFunction genericFunction) :
            base(functionId, DisplayAs.Meter, meterNames, genericFunction,
            DisplayUnits.Decibels)
        {
            SetInputValidity(InputValidity.Valid, true);
        }

        public int SourceNumber
        {
            get
            {
                return sourceNumber;
            }
            set
            {
                // Early return on an unchanged value, so repeated SetValue calls from
                // MeterSourceGenericFunction do not re-prepare.
                if (sourceNumber == value)
                {
                    return;
                }
                sourceNumber = value;
                PrepareAgain();
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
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
                // Unlike SourceNumber, this setter re-prepares even when the value is unchanged.
                overloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(meterDomain, meterIndex,
                SourceNumber, 0), MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        protected override void CollatePrepareData()
        {
            // The prepare data is created on the first collate and reused afterwards; the list is
            // cleared each time, so it always holds one source.
            if (PrepareData == null)
            {
                PrepareData = new MeterPrepareEventArgs();
            }

            var prepareData = PrepareData as MeterPrepareEventArgs;
            prepareData.SourceInfoList.Clear();
            prepareData.SourceInfoList.Add(CreateSourceInfo());
            prepareData.MeterOverloadDisplayMode = overloadDisplayMode;
            // The base is called last, after the meter-specific fields are filled.
            base.CollatePrepareData();
        }
    }
}

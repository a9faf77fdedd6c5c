/*
 * Display-only assigner that drives a single generic meter entry and ignores all input. Setting
 * ViewPciture or DisconnectGroup calls PrepareAgain, and CollatePrepareData rebuilds the meter
 * prepare data from the current index and overload mode. StoreTokenPaneEditor uses it as its
 * assigner and copies each value it sets into ViewPciture.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class MemoryDesignerPaneEditor : GenericAssignerFunction
    {
        public MemoryDesignerPaneEditor(FunctionId funcId, GenericFunction genericFunction)
            : base(funcId, DisplayAs.Display, TerminalName, genericFunction, DisplayUnits.GenericAbstractUnits)
        {
            SetInputValidity(InputValidity.CanDynamicallyLock, true);
        }

        private const MeterDomain MeterDomain = MeterDomain.Generic;

        private static readonly string[] TerminalName = { "Mtr", "Meter"  };

        private int _regionIndex;
        public int ViewPciture
        {
            get => _regionIndex;
            set
            {
                // Re-preparation runs only when the index actually changes, so setting the same
                // value does nothing.
                if (_regionIndex == value)
                {
                    return;
                }

                _regionIndex = value;
                PrepareAgain();
            }
        }

        private const short MeterValueId = 0;

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Input is never applied: the action is always flagged as ignored and returns null.
            ignoreAction = true;

            return null;
        }


        public MeterOverloadDisplayMode DisconnectGroup
        {
            get => _meterOverloadDisplayMode;
            set
            {
                // Unlike ViewPciture, every set re-prepares, even when the mode is unchanged.
                _meterOverloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterOverloadDisplayMode _meterOverloadDisplayMode;

        /// <summary>
        /// The sourceinfo that specifies the meterentry.
        /// </summary>
        /// <returns>A sourceinfo that should be fed into the prepareSourceinfo.</returns>
        private MeterPrepareEventArgs.SourceInfo ExitWindow()
        {
            // Builds the entry from the generic domain, value id 0 and the current ViewPciture;
            // with ViewPciture 3 this gives MeterEntry(Generic, 0, 3, 0).
            return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(MeterDomain, MeterValueId, ViewPciture, 0),
                                                        MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }

        protected override void CollatePrepareData()
        {
            // PrepareData is created on the first call and reused afterwards. The list is cleared
            // so that it holds exactly one source before the base runs.
            if (PrepareData == null)
                PrepareData = new MeterPrepareEventArgs();

            MeterPrepareEventArgs meterPrepare = PrepareData as MeterPrepareEventArgs;
            meterPrepare.SourceInfoList.Clear();
            meterPrepare.SourceInfoList.Add(ExitWindow());
            meterPrepare.MeterOverloadDisplayMode = _meterOverloadDisplayMode;
            
            base.CollatePrepareData();
        }
    }
}

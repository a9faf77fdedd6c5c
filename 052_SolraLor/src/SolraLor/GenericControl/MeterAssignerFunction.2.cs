/*
 * Assigner for a meter display. It takes no input action; instead it builds meter prepare data
 * from a fixed domain and index plus a settable source and overload display mode. Changing either
 * setting calls PrepareAgain. CollatePrepareData then rebuilds the single source entry and copies
 * the mode before the base collation runs. MeterSourceParameterFunction feeds the source from its
 * integer value.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.OS.Windows;

namespace SolraLor.GenericControl
{
    internal sealed class MeterAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Every entry uses the current domain and index 0; only the source varies.
        /// </summary>
        private const MeterDomain MeterDomainUsed = MeterDomain.Current;
        private const short MeterIndex = 0;

        #region Constructor

        public MeterAssignerFunction(FunctionId functionId, GenericFunction genericFunction)
            : base(functionId, DisplayAs.Meter, Names, genericFunction)
        {
           SetInputValidity(InputValidity.RealValueToSet, true);
        }

        private static readonly String[] Names = new [] { "Mtr", "Meter" };

        #endregion

        #region MeterSource

        public int MeterSource
        {
            get { return meterSource; }
            set
            {
                // Equal values return early so that no repeat prepare is triggered.
                // OverloadDisplayMode has no such check and prepares again on every set.
                if (meterSource == value)
                    return;
                meterSource = value;
                PrepareAgain();
            }
        }

        private int meterSource;

        #endregion

        #region Overrides of AssignerFunction

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, 
              ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out Boolean ignoreAction)
        {
            // Meter input is ignored: the action is flagged as ignored and no value is returned.
            ignoreAction = true;
            return null;
        }
        #endregion

        public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get { return overloadDisplayMode; }
            set
            {
                overloadDisplayMode = value;
                PrepareAgain();
            }
        }

        private MeterOverloadDisplayMode overloadDisplayMode;

        private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
        {
            var meterEntry = new MeterEntry(MeterDomainUsed,
                                MeterIndex, MeterSource);
            const MeterSourceFormattingInfo formatInfo = MeterSourceFormattingInfo.FormatUnawareFormattingInfo;
            var retVal = new MeterPrepareEventArgs.SourceInfo(meterEntry, formatInfo);
            return retVal;
        }


        protected override void CollatePrepareData()
        {
            // PrepareData is created lazily as MeterPrepareEventArgs on the first collation.
            if (null == PrepareData)
                PrepareData = new MeterPrepareEventArgs();
            var info = PrepareData as MeterPrepareEventArgs;

            // Cleared before adding, so the list holds exactly one current source however often
            // prepare runs. For example, MeterSource 3 yields one entry of domain Current, index
            // 0, source 3.
            info.SourceInfoList.Clear();
            info.SourceInfoList.Add(CreateSourceInfo());

            info.MeterOverloadDisplayMode = overloadDisplayMode;

            base.CollatePrepareData();
        }
    }
}

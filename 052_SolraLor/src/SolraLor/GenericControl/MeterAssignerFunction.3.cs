/*
 * A meter assigner that shows one receive-domain meter, chosen by MeterNumber, and ignores input
 * actions. Setting MeterNumber or OverloadDisplayMode calls PrepareAgain. CollatePrepareData then
 * rebuilds MeterPrepareEventArgs with exactly one source entry (domain Rx, id 0, current meter
 * number) and the overload mode before the base collation runs.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal sealed class MeterAssignerFunction : GenericAssignerFunction
	{
		private const MeterDomain Domain = MeterDomain.Rx;
		private const short MeterId = 0;
		private static readonly string[] Names = new[]
		                                                      {"Mtr", "Meter"};

		private MeterOverloadDisplayMode _overloadDisplayMode;
		private int _meterNumber;
	    public MeterAssignerFunction(FunctionId functionId, GenericFunction function)
			: base(functionId, DisplayAs.Meter, Names, function, DisplayUnits.None)
		{
			        SetInputValidity(InputValidity.ValidIdOnly, true);
		}
		public int MeterNumber
		{
			get { return _meterNumber; }
			set
			{
				// Setting an unchanged number returns early and triggers no re-prepare;
				// OverloadDisplayMode has no such check.
				if (_meterNumber == value)
					return ;

				_meterNumber = value;
				PrepareAgain();
			}
		}
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Every action is ignored and returns null, so input cannot drive the meter value.
			ignoreAction = true;

			return null;
		}

		public MeterOverloadDisplayMode OverloadDisplayMode
        {
            get { return _overloadDisplayMode; }
            set
			{
				_overloadDisplayMode = value;
				PrepareAgain();
			}
		}
		private MeterPrepareEventArgs.SourceInfo CreateSourceInfo()
		{
			return new MeterPrepareEventArgs.SourceInfo(
                new MeterEntry(Domain, MeterId,
                                    MeterNumber),
                MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
        }
		protected override void CollatePrepareData()
		{
			// Created on first collation and reused afterwards; clearing the list keeps it at one
			// entry.
			if (PrepareData is null)
				PrepareData = new MeterPrepareEventArgs();

			var data = PrepareData as MeterPrepareEventArgs;

			data.SourceInfoList.Clear();
			data.SourceInfoList.Add(CreateSourceInfo());
			data.MeterOverloadDisplayMode = _overloadDisplayMode;

			base.CollatePrepareData();
		}
	}
}

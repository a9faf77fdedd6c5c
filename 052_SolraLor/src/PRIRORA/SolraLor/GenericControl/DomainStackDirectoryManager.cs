/*
 * Serves as the assigner for a meter parameter and ignores every input. A change to the meter
 * index (BuildDatabase) or the overload display mode calls PrepareAgain. CollatePrepareData then
 * refills a shared MeterPrepareEventArgs with one source entry before the base collation runs.
 * That entry combines the fixed domain, sub-index 0 and the current index, together with the
 * current overload mode.
 */
using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class DomainStackDirectoryManager : GenericAssignerFunction
#pragma warning restore 1591
	{
		private const MeterDomain windowSetAndfirstAddress = MeterDomain.DigitalMeterItemCategoryCount | MeterDomain.All;

		private const short idCollectionAndfirstAddress = 0;

		public DomainStackDirectoryManager(FunctionId captionID, GenericFunction firstAddress)
			: base(
			captionID,
			DisplayAs.StringAndBorder,
			parentKeywordsAndfirstAddress ,
			firstAddress,
			DisplayUnits.None)
		{
			SetInputValidity(InputValidity.Stopped, true);
		}

		private static readonly string[] parentKeywordsAndfirstAddress = new[]
		{
			"Mtr",
			"Meter"
		};

		public int BuildDatabase
		{
			get => colorInstanceAndfirstAddress;
			set
			{
				// Setting the same index returns early, so PrepareAgain runs only on a real
				// change; ResolveToolbox has no such check and re-prepares on every set.
				if (colorInstanceAndfirstAddress == value)
				{
					return;
				}

				colorInstanceAndfirstAddress = value;
				PrepareAgain();
			}
		}

		private int colorInstanceAndfirstAddress;

		/// <inheritdoc/>
		 [ UsedImplicitly ]
       public override ValueEventArgs AssignerAction(
			ValueEventArgs currentDisplayValue,
			ValueEventArgs currentUngroupedValue,
			ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			// A null result with ignoreAction set to true means this assigner never turns input
			// into a value.
			ignoreAction = true;
			return null;
		}

		public MeterOverloadDisplayMode ResolveToolbox
		{
			get => wrapperEnabledAndfirstAddress;
			set
			{
				wrapperEnabledAndfirstAddress = value;
				PrepareAgain();
			}
		}

		private MeterOverloadDisplayMode wrapperEnabledAndfirstAddress;

		private MeterPrepareEventArgs.SourceInfo Exit()
		{
			return new MeterPrepareEventArgs.SourceInfo(
				new MeterEntry(windowSetAndfirstAddress, idCollectionAndfirstAddress, BuildDatabase),
				MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
		}
		
		protected override void CollatePrepareData()
		{
			// The args object is created once and reused on later calls.
			if (PrepareData == null)
			{
				PrepareData = new MeterPrepareEventArgs();
			}
			var meterPrepEventArgs = (MeterPrepareEventArgs) PrepareData;

			// Clearing first keeps exactly one source entry in the list, even though the same args
			// object is refilled on every call.
			meterPrepEventArgs.SourceInfoList.Clear();
			meterPrepEventArgs.SourceInfoList.Add(Exit());
			meterPrepEventArgs.MeterOverloadDisplayMode = wrapperEnabledAndfirstAddress;

			base.CollatePrepareData();
		}
	}
}

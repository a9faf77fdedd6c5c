namespace SolraLor.GenericControl
{
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.NetworkTypes;

	/// <summary>A read-only assigner function that shows a meter source.</summary>
	internal sealed class MeterSlotAssignerFunction: GenericAssignerFunction
	{
		/// <summary>
		/// Every slot reads pool channel 0; only SourceNumber varies.
		/// </summary>
		private const MeterDomain SourceDomain = MeterDomain.Pool;
		private const short SourceChannel = 0;
		private MeterOverloadDisplayMode overloadDisplayMode;
		private int sourceNumber;

		/// <summary>Construct.</summary>
		/// <param name="functionId">The function Id.</param>
		/// <param name="function">The function to manage.</param>
		public MeterSlotAssignerFunction(FunctionId functionId, GenericFunction function)
			: base(functionId, DisplayAs.MeterSlotNumber, MyLegends, function, DisplayUnits.dB)
		{
			// Read-only: input validity None stops all control input, matching AssignerAction
			// ignoring everything.
			SetInputValidity(InputValidity.None, true);
		}

		private static readonly string[] MyLegends = { "Mtr", "Meter" };

		/// <summary>The meter source number.</summary>
		public int SourceNumber
		{
			get
			{
				return sourceNumber;
			}
			set
			{
				// Equal values return early so the prepare is not repeated needlessly.
				if (sourceNumber == value)
				{
					return;
				}
				sourceNumber = value;
				PrepareAgain();
			}
		}

		/// <summary>A read-only function cannot be assigned.</summary>
		/// <param name="currentDisplayValue">The current display value.</param>
		/// <param name="currentUngroupedValue">The current ungrouped value.</param>
		/// <param name="linkedRawInputVal">The raw input value.</param>
		/// <param name="ignoreAction">Always set to true.</param>
		/// <returns>Null.</returns>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			ignoreAction = true;
			return null;
		}

		/// <summary>The meter overload display mode.</summary>
		public MeterOverloadDisplayMode OverloadDisplayMode
		{
			get
			{
				return overloadDisplayMode;
			}
			set
			{
				// Unlike SourceNumber, this always re-prepares, even when the value is unchanged.
				overloadDisplayMode = value;
				PrepareAgain();
			}
		}

		private MeterPrepareEventArgs.SourceInfo BuildSourceInfo()
		{
			return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(SourceDomain, SourceChannel, SourceNumber, 0), MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
		}

		/// <summary>Collate the meter prepare data.</summary>
		protected override void CollatePrepareData()
		{
			if (PrepareData == null)
			{
				// Prepare data is created lazily and reused; the source list is cleared each time
				// so there is always exactly one entry.
				PrepareData = new MeterPrepareEventArgs();
			}
			var fd = PrepareData as MeterPrepareEventArgs;
			fd.SourceInfoList.Clear();
			fd.SourceInfoList.Add(BuildSourceInfo());
			fd.MeterOverloadDisplayMode = overloadDisplayMode;
			// Base runs last, after the meter fields are filled in.
			base.CollatePrepareData();
		}
	}
}

/*
 * Meter-display assigner that ignores input actions entirely. Its prepare data describes one meter
 * source built from the AudioSignalInput domain, the constant 0 and ConnectPane, plus an overload
 * display mode. Setting ConnectPane re-prepares only when the value actually changes. Setting
 * FreeXmlFile re-prepares every time, so any change to either value reaches the prepared meter
 * description.
 */
using PRIRORA.GenericFunctionLib;

using PRIRORA.SolraLor;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;



namespace SolraLor.GenericControl
{
	sealed class VectorSerializer : GenericAssignerFunction
	{
		public int ConnectPane
		{
			get
			{
				return firstWindow;
			}
			set
			{
				// Skips re-preparing when the value is unchanged, so repeating PathEditor.SetValue
				// with the same number has no effect.
				if (firstWindow == value)
				{
					return;
				}
				firstWindow = value;
				PrepareAgain();
			}
		}

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Every input action is ignored, so a meter can never be driven from its knob side.
			ignoreAction = true;
			return null;
		}

		public MeterOverloadDisplayMode FreeXmlFile
		{
			get
			{
				return pathPosition;
			}
			set
			{
				// Unlike ConnectPane, this re-prepares even when the value is the same.
				pathPosition = value;
				PrepareAgain();
			}
		}

		public VectorSerializer(FunctionId currentKeywords, GenericFunction activeUserData)
			: base(currentKeywords, DisplayAs.Meter, parentFont, activeUserData, DisplayUnits.InputUnits)
		{
			SetInputValidity(InputValidity.Value, true);
		}

		const MeterDomain keywordsHandle = MeterDomain.AudioSignalInput;

		const short cancelCache = 0;

		static readonly string[] parentFont = new string[]
		{
			"Mtr",
			"Meter"
		};

		MeterPrepareEventArgs.SourceInfo FindMenuItem()
		{
			return new MeterPrepareEventArgs.SourceInfo(new MeterEntry(keywordsHandle, cancelCache, ConnectPane), MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
		}

		protected override void CollatePrepareData()
		{
			// The prepare data is created on first use and reused afterwards. The list is cleared
			// so exactly one source is present after each call.
			if (PrepareData == null)
			{
				PrepareData = new MeterPrepareEventArgs();
			}
			MeterPrepareEventArgs activeUserData = PrepareData as MeterPrepareEventArgs;
			activeUserData.SourceInfoList.Clear();
			activeUserData.SourceInfoList.Add(FindMenuItem());
			activeUserData.MeterOverloadDisplayMode = pathPosition;
			base.CollatePrepareData();
		}

		MeterOverloadDisplayMode pathPosition;

		int firstWindow;
	}
}

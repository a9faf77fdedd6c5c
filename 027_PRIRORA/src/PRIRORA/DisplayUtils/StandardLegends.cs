/*
 * Holds shared tables of legend text, grouped by area: dynamics, EQ, pan, effects, reverb and
 * meters. Each table lists spellings of one legend, ordered from shortest to longest, and every
 * first entry is at most four characters long. Some short forms appear in more than one table, so
 * the first entry alone does not say which table it came from. Because the fields are static
 * readonly, each name always refers to the same array.
 */
using System;
using static PRIRORA.DisplayUtils.StandardLegends;

namespace PRIRORA.DisplayUtils
{
	public static class StandardLegends
	{
		/// <summary>
		/// Entries grow in length, here 3, 7 and 8 characters.
		/// </summary>
		public static readonly string[] HpfFreqLegends = new[] { "HPF", "FreqHPF", "Freq HPF" };
		public static readonly string[] LpfFreqLegends = new[] { "LPF", "FreqLPF", "Freq LPF" };
		/// <summary>
		/// In a single-entry table, the one text is also the shortest form.
		/// </summary>
		public static readonly string[] ZeroGainLegends = new[] { "0 dB" };
		public static readonly string[] PreTrimSoloLegends = new[] { "Solo", "Trim Solo", "Pre Trim Solo" };
		public static readonly string[] ToneLegends = new[] { "Tone" };
		public static readonly string[] IdentLegends = new[] { "Id", "Ident" };
		public static readonly string[] TalkbackLegends = new[] { "TB", "TB IN" };
		public static readonly string[] FeedbackLegends = new[] { "FBck", "FBack", "Feedback" };
		public static readonly string[] SensitivityLegends = new[] { "Sns", "Senstvty", "Sensitivity" };
		public static readonly string[] GainLegends = new[] { "Gain" };
		/// <summary>
		/// This table shares its short form with GainLegends, and only this one adds a longer
		/// entry.
		/// </summary>
		public static readonly string[] GainsLegends = new[] { "Gain", "Gains" };
		/// <summary>
		/// EQFreqLegends has equal contents but is a separate array, so editing one leaves the
		/// other unchanged.
		/// </summary>
		public static readonly string[] FreqLegends = new[] { "Freq", "Frequency" };
		/// <summary>
		/// FxDelayLegends matches this table as a separate array, and "Dly" also begins
		/// ReverbPreDelayLegends.
		/// </summary>
		public static readonly string[] DelayLegends = new[] { "Dly", "Delay" };
		/// <summary>
		/// FxSpeedLegends is an equal but separate array.
		/// </summary>
		public static readonly string[] SpeedLegends = new[] { "Spd", "Speed" };
		public static readonly string[] FilterTypeLegends = new[] { "FTyp", "FiltType", "Filter Type" };
		public static readonly string[] SoloBusAssignmentFunctionLegends = new[] { "SBus", "Solo Bus" };
		public static readonly string[] IOCompensationGainFunctionLegends = new[] { "CmpG", "Comp Gain", "Compensation Gain" };

		// Dynamics
		public static readonly string[] MuteLegends = new[] { "Mute" };
		public static readonly string[] LevelLegends = new[] { "Lvl", "Level" };
		/// <summary>
		/// Both polarity tables begin with the same symbol and differ only in their long form.
		/// </summary>
		public static readonly string[] PolarityLegends = new[] { "Ø", "Polarity" };
		public static readonly string[] AllPassPolarityLegends = new[] { "Ø", "All Pass Ø" };
		public static readonly string[] DimLegends = new[] { "Dim" };
		/// <summary>
		/// Its short form equals the whole of DimLegends.
		/// </summary>
		public static readonly string[] DimLevelLegends = new[] { "Dim", "Dim Level" };
		public static readonly string[] BandwidthLegends = new[] { "BW", "Bwdth", "Bandwidth" };
		/// <summary>
		/// "IN" also begins DynFiltersInLegends and FxInLegends.
		/// </summary>
		public static readonly string[] InLegends = new[] { "IN" };

		// Comp
		public static readonly string[] RateLegends = new[] { "Rate" };
		/// <summary>
		/// Equal to MeterAttackLegends but a separate array; DynReleaseLegends likewise matches
		/// MeterReleaseLegends.
		/// </summary>
		public static readonly string[] DynAttackLegends = new[] { "Atk", "Attack" };
		public static readonly string[] DynReleaseLegends = new[] { "Rel", "Release" };
		/// <summary>
		/// Four spellings of 4, 6, 8 and 9 characters keep the length order.
		/// </summary>
		public static readonly string[] DynThresholdLegends = new[] { "Thrs", "Thresh", "Threshld", "Threshold" };
		public static readonly string[] DynRatioLegends = new[] { "Rtio", "Ratio" };
		public static readonly string[] DynRangeLegends = new[] { "Rnge", "Range" };
		public static readonly string[] DynMakeUpGainLegends = new[] { "Mkup", "Makeup", "Makeup Gain" };
		public static readonly string[] DynAutoMakeUpGainLegends = new[] { "AMG", "Auto Makeup", "Auto Makeup Gain" };
		public static readonly string[] DynKneeLegends = new[] { "Knee" };
		public static readonly string[] DynFiltersInLegends = new[] { "IN", "Fltrs IN", "Filters IN" };
		/// <summary>
		/// "Hold" also begins MeterPeakHoldTimeLegends.
		/// </summary>
		public static readonly string[] DynHoldLegends = new[] { "Hold" };
		public static readonly string[] ExtSidechainLegends = new[] { "Key", "Ext Key" };
		public static readonly string[] DynPeakModeLegends = new[] { "Pk", "Peak", "Peak Mode" };

		// EQ
		public static readonly string[] EQFreqLegends = new[] { "Freq", "Frequency" };
		public static readonly string[] EQGainLegends = new[] { "Gain" };
		public static readonly string[] EQQLegends = new[] { "Q" };

		// Pan
		public static readonly string[] PanLeftRightLegends = new[] { "Pan" };
		public static readonly string[] PanWidthLegends = new[] { "Wid", "Width" };
		public static readonly string[] PanDivergenceLegends = new[] { "Div", "Diverge", "Divergence" };
		/// <summary>
		/// With four entries of 4, 7, 11 and 14 characters, this is among the longest tables.
		/// </summary>
		public static readonly string[] PanFrontRearDivergenceLegends = new[] { "FRDv", "F/R Div", "F/R Diverge", "F/R Divergence" };
		public static readonly string[] PanFrontRearLegends = new[] { "F/R", "Frt/Rr", "Front/Rear" };
		public static readonly string[] PanBottomTopLegends = new[] { "B/T", "Btm/Top", "Bottom/Top" };
		public static readonly string[] PanDepthLegends = new[] { "Dep", "Depth" };
		public static readonly string[] PanHeightLegends = new[] { "Hght", "Height" };
		public static readonly string[] PanLfeLegends = new[] { "LF", "LF Gain" };
		/// <summary>
		/// Shares "LF" with PanLfeLegends and differs only in its long form.
		/// </summary>
		public static readonly string[] PanFeedLfeOnlyLegends = new[] { "LF", "LF Only" };
		public static readonly string[] ThetaPanAngleLegends = new[] { "Ang", "Angle" };
		public static readonly string[] ThetaPanSpreadLegends = new[] { "Sprd", "Spread" };
		/// <summary>
		/// This is the same array as PanWidthLegends, not a copy, so both names always show the
		/// same contents.
		/// </summary>
		public static readonly string[] ThetaPanWidthLegends = PanWidthLegends; // alias
																				// FX
		public static readonly string[] FxInLegends = new[] { "IN", "FX IN" };
		public static readonly string[] FxMixLegends = new[] { "Mix" };
		public static readonly string[] FxInputGainLegends = new[] { "Gain", "In Gain", "Input Gain" };
		public static readonly string[] FxOutputGainLegends = new[] { "OGn", "Out Gain", "Output Gain" };
		public static readonly string[] FxEQInLegends = new[] { "EQ", "EQ IN" };
		public static readonly string[] FxDelayLegends = new[] { "Dly", "Delay" };
		public static readonly string[] FxTempoDelayLegends = new[] { "Tmp", "Tempo" };
		public static readonly string[] FxWidthLegends = new[] { "Wdth", "Width" };
		public static readonly string[] FxWeightLegends = new[] { "Wght", "Weight" };
		public static readonly string[] FxAmountLegends = new[] { "Amnt", "Amount" };
		public static readonly string[] FxTextureLegends = new[] { "Txtr", "Texture" };
		public static readonly string[] FxSpeedLegends = new[] { "Spd", "Speed" };

		/// <summary>
		/// "Rate" also makes up all of RateLegends.
		/// </summary>
		public static readonly string[] ModRateLegends = new[] { "Rate", "Mod Rate" };
		public static readonly string[] ModRateLowLegends = new[] { "LoRt", "Lo Rate" };
		public static readonly string[] ModRateMidLegends = new[] { "MdRt", "Mid Rate" };
		public static readonly string[] ModRateHighLegends = new[] { "HiRt", "Hi Rate" };
		/// <summary>
		/// The two middle entries differ only by a space.
		/// </summary>
		public static readonly string[] ModDepthLegends = new[] { "Dpth", "Depth", "ModDepth", "Mod Depth" };
		public static readonly string[] ModDepthLowLegends = new[] { "LoDp", "Lo Depth" };
		public static readonly string[] ModDepthMidLegends = new[] { "MdDp", "MidDepth", "Mid Depth" };
		public static readonly string[] ModDepthHighLegends = new[] { "HiDp", "Hi Depth" };

		// Reverb
		public static readonly string[] ReverbSizeLegends = new[] { "Size", "RoomSize", "Room Size" };
		public static readonly string[] ReverbDampingLegends = new[] { "Damp", "Damping" };
		public static readonly string[] ReverbDampingHighLegends = new[] { "DmpH", "Damp Hi", "Damping Hi" };
		public static readonly string[] ReverbDampingLowLegends = new[] { "DmpL", "Damp Lo", "Damping Lo" };
		public static readonly string[] ReverbPreDelayLegends = new[] { "Dly", "Delay", "Pre Delay" };
		public static readonly string[] ReverbColourLegends = new[] { "Col", "Colour" };
		public static readonly string[] ReverbDiffusionLegends = new[] { "Dif", "Diffusion" };
		public static readonly string[] ReverbDecayLegends = new[] { "Dcy", "Decay" };
		/// <summary>
		/// Entries of 4, 5 and 8 characters, the shortest written without punctuation.
		/// </summary>
		public static readonly string[] ReverbERVerbMixLegends = new[] { "ERRv", "ER:RV", "ER : Rev" };
		public static readonly string[] ReverbGateTimeLegends = new[] { "Time", "GateTime", "Gate Time" };

		// Chorus
		public static readonly string[] ChorusVoicesLegends = new[] { "Vocs", "Voices" };

		//meters
		public static readonly string[] MeterAttackLegends = new[] { "Atk", "Attack" };
		public static readonly string[] MeterReleaseLegends = new[] { "Rel", "Release" };

		public static readonly string[] MeterTypeLegends = new[] { "Type", "Meter Type" };
		/// <summary>
		/// Three entries, with the short form shared with DynHoldLegends.
		/// </summary>
		public static readonly string[] MeterPeakHoldTimeLegends = new[] { "Hold", "Peak Hold", "Peak Hold Time" };
	}
}

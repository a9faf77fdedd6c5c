using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;
using Utils;

namespace PRIRORA.NetworkTypes
{
	#region Enumerations

	/// <summary>
	/// Members after Unknown take implicit values in declaration order, so inserting or reordering
	/// a member renumbers every later one. Any stored or transmitted integer value would then
	/// decode as a different command. Add new members at the end.
	/// </summary>
	public enum CommandType
	{
		/// <summary>
		/// The Description text is for display only. Code that converts between names and values
		/// uses the member names, not these strings.
		/// </summary>
		[Description("Unknown")]
		Unknown = 0,
		[Description("Save")]
		UserSave,
		[Description("Load")]
		UserLoad,
		[Description("Clear")]
		Clear,
		[Description("System Background Save")]
		BackgroundSave,
		[Description("System App Restore")]
		ClientRestore,
		[Description("Copy Data")]
		ClientCopy,
		[Description("System Check for Unsaved Data")]
		CheckUnsaved,
        [Description("System Showfile Shutdown")]
        SafeShutdown,
        [Description("System Wait for Console Configuration")]
        WaitForConsoleConfig
	}

	/// <summary>
	/// UnSet is 0, so a default-initialised field reads as UnSet. All later members are numbered by
	/// position, so new components must be appended to keep existing values stable.
	/// </summary>
	public enum ComponentType
	{
		[Description("Unknown")]
		UnSet = 0,
		[Description("Front Panel")]
		FrontPanel,
		[Description("Overview")]
		OverviewScreen,
		[Description("Audio Server")]
		AudioServer,
		[Description("Preview Audio Server")]
		AudioServerPreview,
		[Description("Meters Display")]
		MetersDisplay,
		[Description("Control Surface")]
		ControlSurface,
		[Description("Small Screen")]
		SmallScreen,
		[Description("Meter Data Manager")]
		MeterDataManager,
		/// <summary>
		/// TestHarness and OscEndPoint have no Description attribute. Any lookup by Description
		/// must handle its absence here.
		/// </summary>
		TestHarness,
		OscEndPoint,
        /// <summary>
        /// The first meter bridge screen is named MeterBridge, not MeterBridgeScreen1. Screens 2 to
        /// 5 follow it but are not contiguous with it, because TabletBridge sits between them. Code
        /// must not compute a screen number as an offset from MeterBridge.
        /// </summary>
        [Description("Meter Bridge Screen 1")]
        MeterBridge,
        [Description("Tablet Bridge")]
        TabletBridge,
        [Description("Meter Bridge Screen 2")]
        MeterBridgeScreen2,
        [Description("Meter Bridge Screen 3")]
        MeterBridgeScreen3,
        [Description("Meter Bridge Screen 4")]
        MeterBridgeScreen4,
        [Description("Meter Bridge Screen 5")]
        MeterBridgeScreen5,
		[Description("Meter Bridge Controller")]
		MeterBridgeController,
		[Description("Tiny Screen")]
		TinyScreen,
		[Description("Automation Menu")]
		AutomationMenu,
		[Description("Effects Menu")]
		EffectsMenu,
		[Description("Channel View 1")]
		ChannelView1,
		[Description("Channel View 2")]
		ChannelView2,
		[Description("Setup Menu")]
		SetupMenu,
		[Description("Dscope Manager")]
		DscopeManager,
		[Description("App Manager")]
		AppManager,
		[Description("Presenter")]
		Presenter,
	}

    public enum ConnectivityMode
    {
        MainSurface = 0,
        RemoteSurface,
        Internal
    }

	public enum CueLockMode
	{
		Individual = 0,
		AllLocked,
		AllUnlocked,
	}

	public enum CueManagerMode
	{
		Concert = 0,
		Theatre,
		Hybrid
	}

	/// <summary>
	/// Unknown is the first member and therefore 0, so an unassigned fire point reads as Unknown
	/// rather than as either real fire point.
	/// </summary>
	public enum CueOutputActionFirePoint
	{
		Unknown,
		AfterSceneRecall,
		BeforeSceneRecall
	}

	public enum DawAutoMode
	{
		None = 0,
		Read,
		Write,
		Trim,
	}

	public enum DawAutoStatus
	{
		Blank = 0,
		Off,
		Read,
		Write,
		Latch,
		Touch,
		TrimRead,
		TrimWrite,
		TrimLatch,
		TrimTouch,
	}

	public enum DawType
	{
		[Description("None")]
		None = 0,
		[Description("HUI")]
		Hui,
		[Description("Logic Pro MCU")]
		McuLogicPro,
		[Description("Cubase MCU")]
		McuCubase,
		[Description("Ableton Live MCU")]
		McuAbletonLive,
		[Description("Studio One MCU")]
		McuStudioOne,
	}

	public enum DeEsserCompressionMode
	{
		BroadBand,
		BandSplit
	}

	public enum DeEsserFilterType
	{
		BandPass,
		HighPass
	}

	public enum DeNoiserAttack
	{
		Slow,
		Fast
	}

	public enum DeNoiserRange
	{
		Full,
		Low,
		LowMid,
		Mid,
		MidHigh,
		High
	}

	public enum DeNoiserRelease
	{
		Slow,
		Fast
	}

	public enum DelayMode
	{
		DelayInSamples,
		DelayInSeconds,
		DelayInMilliseconds,
		DelayInDistance,
		DelayInSmallDistance,
		DelayInFrames
	}

	/// <summary>
	/// Backed by byte, so at most 256 members (values 0 to 255) can exist. The last member,
	/// DisplayAsSdpDeviceList, is currently 130. Values are positional, so new formats must be
	/// appended at the end or every later value shifts.
	/// </summary>
	public enum DisplayAs : byte
	{
		DisplayAsUnknown = 0,
		DisplayAsProxy,
		DisplayAsSwitch,
		DisplayAsGain,
		DisplayAsAnalogueLevel,
		DisplayAsSpl,
		DisplayAsDbFS,
		DisplayAsFreq,
		DisplayAsQ,
		DisplayAsInt,
		DisplayAsIntReal,
		DisplayAsNullableInt,
		DisplayAsString,
		DisplayAsStringList,
		DisplayAsReal,
		DisplayAsTime,
		DisplayAsSlope,
		DisplayAsDelay,
		DisplayAsEQGraph,
		DisplayAsStatusBar,
		DisplayAsMeter,
		DisplayAsGraph,
		DisplayAsNothing,
		DisplayAsCueNavigator,
		DisplayAsPercent,
		DisplayAsPercentRatio,
		DisplayAsEffectsRackSlotId,
		DisplayAsEffectsRackSlotContent,
		DisplayAsAvailableEffectsRack,
		DisplayAsRegularityAndRegular,
		DisplayAsPathLabel,
		DisplayAsProcessingOrder,
		DisplayAsGlobalFilter,
		DisplayAsProjectNavigator,
		DisplayAsProjectItemSelection,
		DisplayAsEnum,
		DisplayAsSpeed,
		DisplayAsPresetNavigator,
		DisplayAsRoutingConfig,
		DisplayAsRoutesQuery,
		DisplayAsIODeviceSettings,
		DisplayAsIODeviceClassifications,
		DisplayAsIODeviceConflict,
		DisplayAsPathDisplayNumMap,
		DisplayAsCrossfadeFilter,
		DisplayAsFormat,
		DisplayAsFormatList,
		DisplayAsFrameRate,
		DisplayAsRoundTripTest,
		DisplayAsPanLeftRight,
		DisplayAsPanWidth,
		DisplayAsPanDivergence,
		DisplayAsPanFrontRear,
		DisplayAsPanDepth,
		DisplayAsTileList,
		DisplayAsBusFeedPoint,
		DisplayAsCueManagerProgress,
		DisplayAsPerSceneFilter,
		DisplayAsInputActions,
		DisplayAsOutputActions,
		DisplayAsMicSensitivity,
		DisplayAsGpoStates,
		DisplayAsGpiStates,
		DisplayAsRealWithPseudoInfinity,
		DisplayAsEffectsRackDspUsage,
		DisplayAsEffectsRackTypeDspUsage,
		DisplayAsIntList,
		DisplayAsSemitonePitchInterval,
		DisplayAsDoubleList,
		DisplayAsBpm,
		DisplayAsVersionData,
		DisplayAsUpdateProgress,
		DisplayAsEventList,
		DisplayAsEvent,
		DisplayAsEventSource,
		DisplayAsEventDestination,
		DisplayAsEventCueActionList,
		DisplayAsEventUserKeyList,
		DisplayAsMeterTest,
		DisplayAsPathList,
		DisplayAsActionPathList,
		DisplayAsLoudness,
		DisplayAsSoftKeyReplacement,
		DisplayAsSoftKeyRename,
		DisplayAsMeterBallisticSetting,
		DisplayAsTruePeakLevel,
		DisplayAsIntHashSet,
		DisplayAsDawEncoder,
		DisplayAsDistance,
		DisplayAsPanBottomTop,
		DisplayAsPanHeight,
		DisplayAsSoftKeyReplacementsTally,
		DisplayAsSoftKeyRequestReplacement,
		DisplayAsSoftKeyRequestRename,
        DisplayAsApplicationViewDisplay,
        DisplayAsApplicationViewSelect,
        DisplayAsApplicationViewSetup,
        DisplayAsApplicationViewVisibility,
        DisplayAsAutoPanNumberOfSteps,
		DisplayAsLayerBankSelection,
		DisplayAsLayerPosition,
		DisplayAsDanteHcConfig,
		DisplayAsTfAnalyserAveraging,
		DisplayAsTransientShaperSpeed,
		DisplayAsMixPassUidAndName,
		DisplayAsMixPassUidNameAndDate,
		DisplayAsMixPassList,
		DisplayAsAngle,
		DisplayAsThetaPanSpread,
		DisplayAsThetaPanWidth,
		DisplayAsMixPassUserNotes,
		DisplayAsNumFrames,
		DisplayAsLicenceDetails,
		DisplayAsLicenceFeatures,
		DisplayAsThLicenceExpiry,
		DisplayAsBool,
		DisplayAsBoolList,
		DisplayAsBlankReal,
		DisplayAsBankCopy,
		DisplayAsBankDelete,
		DisplayAsScrollDelta,
		DisplayAsAccessControlLevels,
		DisplayAsActiveAccessControlLevel,
		DisplayAsServerToClientSlotAssignment,
		DisplayAsOscParameter,
		DisplayAsEncryptedString,
		DisplayAsDeltaInput,
		DisplayAsPresetPathFilters,
		DisplayAsFunctionId,
		DisplayAsKeyCommand,
		DisplayAsSdpDeviceList
	}

	/// <summary>
	/// Byte-backed, like DisplayAs. Values are positional from DisplayUnitsUnknown = 0, so append
	/// new units rather than inserting them.
	/// </summary>
	public enum DisplayUnits : byte
	{
		DisplayUnitsUnknown = 0,
		DisplayUnitsAuto,
		DisplayUnitsSeconds,
		DisplayUnitsMinutes,
		DisplayUnitsMilliseconds,
		DisplayUnitsBpm,
		DisplayUnitsHz,
		DisplayUnitsMeters,
		DisplayUnitsCentimeters,
		DisplayUnitsFeet,
		DisplayUnitsInches,
		DisplayUnitsFrames,
		DisplayUnitsRelativeLoudnessK,
		DisplayUnitsAbsoluteLoudnessK,
		DisplayUnitsRelativeLoudnessU,
		DisplayUnitsAbsoluteLoudnessU
	}

	public enum DownMixerAttenuation
	{
		[Description("0dB")]
		ZerodB = 0,
		[Description("-3dB")]
		Minus3dB,
		[Description("-6dB")]
		Minus6dB,
	}

	/// <summary>
	/// Each Description names the exact CPU and, where relevant, the board.
	/// SingleIntelXeonE52618LV4 and SingleIntelXeonE52618LV4_MoboX10SRWF share a CPU and differ
	/// only by motherboard, so they must stay distinct values.
	/// </summary>
	public enum DspHardwareVariant
	{
		[Description("Unknown")]
		Unknown = 0,
		[Description("Single Xeon E5-1650 (6-Core)")]
		SingleIntelXeonE51650,
		[Description("Single Xeon E5-2697 v2 (12-Core)")]
		SingleIntelXeonE52697V2,
		[Description("Single Xeon E5-1650 v2 (6-Core)")]
		SingleIntelXeonE51650V2,
		[Description("Dual Xeon E5-2697 v2 (Dual 12-Core)")]
		DualIntelXeonE52697V2,
		[Description("Dual Xeon E5-2687W v3 (Dual 10-Core)")]
		DualIntelXeonE52687WV3,
		[Description("Dual Xeon E5-2680 v2 (Dual 10-Core)")]
		DualIntelXeonE52680V2,
		[Description("Single Xeon E5-2618L v4 (10-Core) on X10SRi-F motherboard")]
		SingleIntelXeonE52618LV4,
		[Description("Single Xeon E5-2680 v4 (14-Core)")]
		SingleIntelXeonE52680V4,
		[Description("Single Xeon Silver 4110 (8-Core)")]
		SingleIntelXeonSilver4110,
		[Description("Single Atom E3845 (4-Core)")]
		SingleIntelAtomE3845,
		[Description("Single Xeon E5-2695 v4 (18-Core)")]
		SingleIntelXeonE52695V4,
		[Description("Dual Xeon E5-2650 v4 (12-Core)")]
		DualIntelXeonE52650V4,
		[Description("Single Xeon E5-2618L v4 (10-Core) on X10SRW-F motherboard")]
		SingleIntelXeonE52618LV4_MoboX10SRWF,
	}

	public enum DynamicEqTriggerMode
	{
		[Description("Above")]
		Above = 0,
		[Description("Below")]
		Below,
		[Description("Auto")]
		Auto
	}

	public enum DynamicsFilterType
	{
		LowPass12,
		LowPass18,
		LowPass24,
		HighPass12,
		HighPass18,
		HighPass24,
		BandPass,
		BandStop,
	}

	public enum EffectStatus
	{
		Available,
		NotAvailable
	}

	public enum EffectTypeFormatConstraint
	{
		Unconstrained,
		Formatted,
		Unformatted
	}

	/// <summary>
	/// Values are positional from NoType = 0. DynamicEQ, DynamicEQ2 and DynamicEQ1 are declared in
	/// that order, so their numeric values do not follow their name suffixes. Never derive one from
	/// another arithmetically. Append new rack types at the end.
	/// </summary>
	public enum EffectsRackType
	{
		NoType = 0,
		GraphicEQ,
		Reverb,
		DeEsser,
		ParametricEQ,
		Parametric6EQ,
		BusComp,
		SimpleDelay,
		ShortSimpleDelay,
		MultiTapDelay,
		Multi4TapDelay,
		Multi2TapDelay,
		DynamicEQ,
		DynamicEQ2,
		DynamicEQ1,
		FuncGen,
		ChorusVocal,
		ChorusGuitar,
		ChorusStereo,
		ChorusBandSplit,
		DeNoiser,
		PhaserClassic,
		FlangerClassic,
		FlangerEnvelope,
		FlangerBandsplit,
		FlangerPanning,
		ListenMicComp,
		PitchShifter,
		VHD,
		TransientShaper,
		Enhancer,
		RTA,
		FFTAnalyser,
		ReverbGated,
		ReverbHall,
		ReverbHallRecordingRoom,
		ReverbHallStadium,
		ReverbHallCathedral,
		ReverbHallTight,
		ReverbHallAmbient,
		ReverbPlate,
		SPLMeter,
		AutoGain4,
		AutoGain8,
		AutoGain12,
		DrawEQ,
		MultiBandComp,
		RackGate,
		ReverbDegen,
		LissajousPhaseScope,
		JellyfishPhaseScope,
		AmpCab,
		BassAmp,
		TapeEcho,
		MEQ8,
		MEQ16,
		MEQ24,
		PingPongDelay,
		StereoMonitoring,
		MultiFormatMonitoring,
		Blank,
		AutoBpm,
		AllPass,
		FuncGenPlus,
		BlitsGenerator,
		StereoIdentGenerator,
		UpMixer,
		DownMixerMono,
		DownMixerStereo, 
		ShortBasicDelay,
		LongBasicDelay,
		LoudnessMeter,
		TruePeakMeter,
		Summer,
		SubSynth,
		AmbisonicsEncoder,
		AmbisonicsDecoder,
		AmbisonicsDecoder2,
		AutoPan,
		TransferFunctionAnalyser,
		AmbisonicsTranscoder,
		SignalDetector,
		BbcPpm,
		AutoGain16,
		AutoGain24,
		BinauralRendererSmall,
		BinauralRendererMedium,
		BinauralRendererLarge,
		MatrixMixerSmall,
		MatrixMixerLarge,
        Blitzer,
        PrimarySourceExpander,
	}

	public enum FftAnalyserSpeed
	{
		Slow = 0,
		Fast,
		Impulse
	}

	public enum FftOverlayControllerType
	{
		[Description("None")]
		None = 0,
		[Description("Path")]
		Path,
		[Description("10-Band P-EQ")]
		Eq10,
		[Description("6-Band P-EQ")]
		Eq6
	}

	public enum FftOverlayPathFeedPoint
	{
		[Description("PreEq")]
		PreEq = 0,
		[Description("PostEq")]
		PostEq,
		[Description("PreFilter")]
		PreFilter,
		[Description("PostFilter")]
		PostFilter
	}

	public enum FftOverlaySectionFeedPoint
	{
		[Description("Pre")]
		Pre = 0,
		[Description("Post")]
		Post
	}

	public enum FileCommand
	{
		Copy = 0,
		Move,
		Delete,
		Rename,
		NewDir,
		SetAttributes,
		ChangeDir,
		SetUserFilesMode,
		SetSystemTemplateFilesMode,
		ChangeDisk,
		LocateDir,
		SetUserTemplateFilesMode,
		Restore,
		ImportEdls,
	}

	public enum FilterUpdateMode
	{
		[Description("Unknown")]
		Unknown = 0,
		[Description("Edit Single")]
		EditSingle,
		[Description("Edit Group")]
		EditGroup,
		[Description("Edit All")]
		EditAll
	}

	/// <summary>
	/// Explicit values pin Triangle to 0 and Sine to 1, independent of declaration order.
	/// </summary>
	public enum FlangerClassicCurve
	{
		Triangle = 0,
		Sine = 1,
	}

	public enum FormatComponentType
	{
		Xyz = 0,
		Sub,
	}

	public enum FormatMonitoringMuteSoloMode
	{
		Mute,
		Solo
	}

	public enum GeneratorFunction
	{
		Generate1KTone,
		GenerateVariableTone,
		GenerateWhiteNoise,
		GeneratePinkNoise
	}

	public enum GraphicEQGainRange
	{
		dB6,
		dB12,
		dB18
	}

    public enum HibernationSource
    {
        Tile = 0,
        Touch
    }

    public enum HibernationState
    {
        None = 0,
        Partial,
        Full,
    }

	/// <summary>
	/// Byte-backed. The zero value is the "unknown" state, so an uninitialised field is neither
	/// valid nor invalid.
	/// </summary>
	public enum InputValidity : byte
	{
		InputValidUnknown = 0,
		InputInvalid,
		InputValid
	}

	public enum KvmFunctions
	{
		Internal1LeftInternal2Right = 0,
		Internal1LeftAuxScreenRight,
		Internal1LeftUserPc1WithTouchRight,
		Internal1LeftUserPc2WithTouchRight,
		UserPc2WithTouchLeftInternal2Right,
		Internal2LeftAuxScreenRight,
		Internal2LeftUserPc1WithTouchRight,
		Internal2LeftUserPc2WithTouchRight,
		AuxScreenLeftInternal1Right,
		Internal1LeftInternal2RightExtPc1,
		UserPc1WithTouchLeftInternal1Right,
		UserPc2WithTouchLeftInternal1Right,
		AuxScreenLeftInternal2Right,
		Internal2LeftInternal1RightExtPc1,
		UserPc1WithTouchLeftInternal2Right,
		Internal2LeftInternal1Right
	}

	public enum KvmInternalScreenType
	{
		None = 0,
		All,
		Internal1,
		Internal3
	}

	public enum KvmVideoInputType
	{
		Internal1 = 0,
		Internal3,
		UserPc1,
		UserPc2,
		AuxInput
	}

	/// <summary>
	/// None is 0 and has no Description attribute, unlike the other members.
	/// </summary>
	public enum LayerOption
	{
		None = 0,
		[Description("Pro Tools")]
		ProToolsHui,
		[Description("Logic Pro")]
		LogicProMcu,
		[Description("Cubase")]
		CubaseMcu,
		[Description("Ableton Live")]
		AbletonLiveMcu,
		[Description("Studio One")]
		StudioOneMcu
	}

	/// <summary>
	/// The trailing comments give where each layer type is held: on the surface, in the network, or
	/// in the bridge.
	/// </summary>
	public enum LayerType
	{
		User = 0,		// stored on surface
		System,			// stored in network
		Temporary		// runs in bridge
	}

    /// <summary>
    /// Byte-backed. NotSet = 0 means a default value leaves the colour unspecified rather than
    /// selecting White.
    /// </summary>
    public enum LedColourType : byte
    {
        NotSet = 0,
        White,
        Red,
        Green,
        Blue,
        Cyan,
        Magenta,
        Yellow,
        Orange,
        Purple,
        LightGreen,
        Pink,
        LightBlue,
        Black
    }

    /// <summary>
    /// NotSet takes 0, so Off is explicitly 1. A zeroed field therefore means "no status given",
    /// not "LED off".
    /// </summary>
    public enum LedStatus
    {
        NotSet = 0,
        Off = 1,
        On,
        Flash,
        FastFlash,
    }

	public enum LoadDataRequest
	{
		None = 0,
		Reset,
		SendData
	}

	public enum LoudnessDisplayMode
	{
		Absolute = 0,
		Relative,
	}

	public enum LoudnessMeterMode
	{
		[Description("EBU LU +9")]
		EbuPlus9Relative = 0,
		[Description("EBU LU +18")]
		EbuPlus18Relative,
		[Description("EBU LUFS +9")]
		EbuPlus9Absolute,
		[Description("EBU LUFS +18")]
		EbuPlus18Absolute,
		[Description("ATSC A/85 LK +9")]
		AtscPlus9Relative,
		[Description("ATSC A/85 LK +18")]
		AtscPlus18Relative,
		[Description("ATSC A/85 LKFS +9")]
		AtscPlus9Absolute,
		[Description("ATSC A/85 LKFS +18")]
		AtscPlus18Absolute,
		[Description("ARIB TR-B32 LK +9")]
		AribPlus9Relative,
		[Description("ARIB TR-B32 LK +18")]
		AribPlus18Relative,
		[Description("ARIB TR-B32 LKFS +9")]
		AribPlus9Absolute,
		[Description("ARIB TR-B32 LKFS +18")]
		AribPlus18Absolute,
		[Description("User")]
		User,
	}

	public enum LoudnessMeterScaleMax
	{
		[Description( "+9" )]
		Plus9 = 0,
		[Description("+18")]
		Plus18,
	}

	public enum LoudnessUnitsStyle
	{
		[Description("U")]
		U = 0,
		[Description("K")]
		K,
	}

	public enum MasterTileMuteOrMuteUserMode
	{
		MuteOnly = 0,
		MuteUser
	}

	public enum MasterTileMuteUserMode
	{
		Mute = 0,
		User
	}

	/// <summary>
	/// Selects how a memento is turned into bytes. DataContractLz4 is 0, so an unset scheme
	/// resolves to it. IMementoSerializer.Scheme reports one of these values.
	/// </summary>
	public enum MementoSerializationScheme
	{
		DataContractLz4 = 0,
		ProtocolBuffers,
	}

	public enum MergeType
	{
        MergeAbsolute = 0,
        MergeRelative,
	}

    /// <summary>
    /// Backed by short rather than int.
    /// </summary>
    public enum MeterDomain : short
    {
        [Description("Dsp Meters")]
        Dsp = 0,
        [Description("Dante Meters")]
        Dante,
        [Description("Daw Control Meters")]
        Daw
    }

	public enum MeterOverloadDisplayMode
	{
		NoOverloadDisplay = 0,
		OverloadDisplay,
	}

	/// <summary>
	/// Every value is explicit, so reordering members is harmless, but existing numbers must not be
	/// reused. Several Descriptions differ from member names; for example T500 displays as
	/// "S500/T80". Use the Description for display.
	/// </summary>
	public enum Model
	{
        [Description("Unknown")]
        Unknown = 0,
        [Description("L300")]
        L300 = 1, //L300/L300-MC Series
        [Description("L500")]
        L500 = 2, //L500/L500-MC Series
        [Description("L500 Plus")]
        L500Plus = 3, //L500 Plus/L500 Plus-MC Series
        [Description("L200")]
        L200 = 4, //L200 Series
        [Description("S500/T80")]
        T500 = 5, //S500-MC/T80 Fixed Variants
        [Description("S500/T25")]
        T500_T25 = 6, //S500-MC/T25 Variants
        [Description("S300/T25")]
        T300_T25 = 7, //S300-MC/T25 Variants
        [Description("S300/T80")]
        T300_T80 = 8, //S300-MC/T80 Variants
        [Description("TCR/T25")]
        TCR_T25 = 9, //TCR-MC/T25 Variants
        [Description("TCR/T80")]
        TCR_T80 = 10, //TCR-MC/T80 Variants
        [Description("L100")]
        L100 = 11, //L100/L100-MC Series
        [Description("L550")]
        L550 = 12, //L550 Series
        [Description("L350")]
        L350 = 13, //L350/L350-MC Series
	}

	/// <summary>
	/// None is 0, so an item with no recorded change reads as None by default.
	/// </summary>
	public enum ModificationStatus
	{
		None = 0,
		Unsaved,
		Added,
		Deleted,
	}

	public enum MultiBandCompSoloSource
	{
		PreFilter = 0,
		Low,
		Mid,
		High
	}

	public enum MultiTapDelayFilterType
	{
		Off = 0,
		LowPass,
		HighPass,
		BandPass
	}

	public enum NameEditStatus
	{
		Default = 0,
		User,
	}

	public enum NcGraphicsHuiLayoutSubMode
	{
		Normal = 0,
		ChannelMode,
		PluginMode,
	}
	
	/// <summary>
	/// Off is 0 and BarText is explicitly 3, so 1 and 2 are unused. The following members continue
	/// from there: SegmentedBarBitfield is 4, SolidBarBitfield 5, Text 6 and AutoStatus 7.
	/// </summary>
	public enum NcGraphicsLowZoneMode
	{
		Off = 0,
		BarText = 3,
		SegmentedBarBitfield,
		SolidBarBitfield,
		Text,
		AutoStatus
	}

	public enum NcGraphicsMcuLayoutSubMode
	{
		MeterOnLeft = 0,
		MeterOnRight,
	}

	public enum NcGraphicsTopMode
	{
		Off = 0,
		PostPre,
		Mute,
		Text,
	}

	/// <summary>
	/// Byte-backed, mirroring InputValidity, with the unknown state as 0.
	/// </summary>
	public enum OutputValidity : byte
	{
		OutputValidUnknown = 0,
		OutputInvalid,
		OutputValid
	}

	public enum PathLabelLcd
	{
		ShowInfo = 0,
		ShowSolo,
	}

	/// <summary>
	/// NoFeed is 0, so an unset feed point means no solo feed. It does not mean the bus default,
	/// which must be chosen explicitly.
	/// </summary>
	public enum PathMainSoloFeedPoint
	{
		[Description("None")]
		NoFeed = 0,
		[Description("Pre Fader")]
		PreFader,
		[Description("Post All")]
		PostAll,
		[Description("Pre Tone/TB")]
		PreToneTbInject,
		[Description("Bus Default")]
		UseBusDefault,
	}

	#endregion Enumerations

    #region Interfaces

    /// <summary>
    /// Interface for controlling project related tasks. This interface is implemented by Projects and can be utilised to create mementos (serialise data) and save and load data as required.
    /// </summary>
    public interface IProjectClient
    {
        /// <summary>
        /// Tells callers whether save and load requests can be issued now. ReadyStateChanged
        /// signals when this value may have changed, so callers can wait for the event instead of
        /// polling.
        /// </summary>
        bool ReadyForLoadOrSave { get; }



        #region Events

        event EventHandler ReadyStateChanged;
        event EventHandler<CommandModeChangedEventArgs> CommandModeChanged;

        #endregion Events

        /// <summary>
        /// When datalessItem is left at its default of false, the item is registered as carrying
        /// data. defaultSerializationScheme selects the scheme used unless another is registered.
        /// </summary>
        void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false);
        void RequestAddIndexedProjectItem(IProjectItem indexedItem);
        void RequestRemoveIndexedProjectItem(IProjectItem indexedItem);

        /// <summary>
        /// knownTypes lists the extra types the data-contract serializer needs in order to handle
        /// this item's memento.
        /// </summary>
        void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);

        /// <summary>
        /// typeData is the protobuf-net RuntimeTypeModel used to serialize this item's memento.
        /// </summary>
        void AddProtoBufSerialization(IProjectItem item, ProtoBuf.Meta.RuntimeTypeModel typeData);

        void SetIndexedItemDefaultSerializationScheme(IProjectItem item, MementoSerializationScheme scheme);

        void AddIndexedItemDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);

        void AddIndexedItemProtoBufSerialization(IProjectItem item, ProtoBuf.Meta.RuntimeTypeModel typeData);

        /// <summary>
        /// Returns a list of item names that were passed in during registration. This is so that the UI can discover which items can be controlled.
        /// </summary>
        IEnumerable<string> GetPermanentProjectItemsNames();

        /// <summary>
        /// Requests status data for all items. If requested, filters it through the merge algorithm (a 'requested' status entry will mask an 'added' or 'deleted' status).
        /// </summary>
        IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests);

        /// <summary>
        /// Interogates the current unsaved state of the project item.
        /// 
        /// Unsaved can mean that the item contains data not saved in a provider or that the provider has pending saves or either, in the case of 'Change Project Template'.
        /// </summary>
        /// <param name="projectItemName">Name of the project item.</param>
        bool GetUnsavedStatus(string projectItemName);

        /// <summary>
        /// Clears the project items internal unsaved data flag.
        /// </summary>
        /// <param name="projectItemName">Name of the project item.</param>
        void ClearUnsavedStatusFlag(string projectItemName);

        /// <summary>
        /// Returns the serialized bytes for the named item. saveMode controls what data is
        /// requested.
        /// </summary>
        byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode saveMode);

        /// <summary>
        /// dataBytes is expected to be the output of SaveProjectItem for the same item.
        /// </summary>
        void LoadProjectItem(string projectItemName, byte[] dataBytes);

        /// <summary>
        /// Checks (and maybe fixes) the project item data version.
        /// </summary>
        /// <param name='projectItemName'>
        /// Project item name.
        /// </param>
        /// <param name='dataBytes'>
        /// Project item data version provided as part of the saved data.
        /// </param>
        void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes);

        /// <summary>
        /// Blocks until the named item has finished the load started by LoadProjectItem.
        /// </summary>
        void WaitForLoadCompletion(string projectItemName);

        /// <summary>
        /// Returns the named item to an unconfigured state. IProjectItem.Clear describes this as
        /// typically run before a load.
        /// </summary>
        void ClearProjectItem(string projectItemName);

        /// <summary>
        /// Shutdown is permanent for the item. Pair it with WaitForSafeShutdownCompletion to block
        /// until it finishes.
        /// </summary>
        void SafeShutdownProjectItem(string projectItemName);

        void WaitForSafeShutdownCompletion(string projectItemName);

		/// <summary>
		/// Raises or propagates a change of command mode, which is observed through
		/// CommandModeChanged.
		/// </summary>
		void NotifyCommandModeChange(CommandMode newMode);

        /// <summary>
        /// The callback lets the item choose its serialization scheme when it is called, in place
        /// of a fixed default.
        /// </summary>
        void RegisterItemSerializationSchemeCallback(IProjectItem item, SerializationSchemeDelegate callback);

        /// <summary>
        /// Counterpart of SetLowLatencyGcMode. The two switch the client's garbage-collection mode.
        /// </summary>
        void SetInteractiveGcMode();

        void SetLowLatencyGcMode();

        /// <summary>
        /// Waits at most maxWaitTime for the first client restore. The bool result reports whether
        /// it finished within that time, so callers must handle a timeout.
        /// </summary>
        bool WaitForInitialClientRestore(TimeSpan maxWaitTime);
    }

    /// <summary>
    /// Interface for memento serialisation classes. Any class working as a serialiser needs to implement the Serialise, Deserialise and Scheme functions.
    /// </summary>
    public interface IMementoSerializer
    {
        /// <summary>
        /// Serialize the specified memento. Implement the serialisation of the Memento into byte array.
        /// </summary>
        /// <param name="memento">Memento class to serialise.</param>
        byte[] Serialize(ProjectItemMemento memento);

        /// <summary>
        /// Deserialize the memento. Implement deserialisation of the byte array into a memento.
        /// </summary>
        /// <returns>The deserialize.</returns>
        /// <param name="data">Byte array presumably containing serialised data.</param>
        ProjectItemMemento Deserialize(byte[] data);

        /// <summary>
        /// Gets the scheme of the serialisation being implemented. Declare the scheme you are implement in this read only property.
        /// </summary>
        MementoSerializationScheme Scheme { get; }
    }

    /// <summary>
    /// Interface for classes that implement project items. This allows the classes to participate in saving and recalling data.
    /// </summary>
    public interface IProjectItem
    {
        /// <summary>
        /// Returns to the callee the name of the project item.
        /// </summary>
        string Name();
        
        /// <summary>
        /// Returns to the callee the file name of the project item (if relevant).
        /// </summary>
        string FileName();

        /// <summary>
        /// Returns to the callee the major version of the data being returned.
        /// </summary>
        int DataMajorVersion();

        /// <summary>
        /// Returns to the callee the minor version of the data being returned.
        /// </summary>
        int DataMinorVersion();

        /// <summary>
        /// Informs the callee if there is data contained or pending that needs saving.
        /// </summary>
        bool UnsavedData();

        /// <summary>
        /// Called when a project has completed a save.
        /// </summary>
        void ClearUnsavedDataFlag();

        /// <summary>
        /// The callee should implement this function to return to the client the item data following the supplied format.
        /// </summary>
        /// <param name="itemMemento">The caller's memento (a container class) that will have it's PathInfo component filled in by the callee. This memento function will allways store an empty byte array.</param>
        void Save(out ProjectItemMemento itemMemento);

        /// <summary>
        /// The callee should implement this function to load and configure itself with the data provided in the parameter list.
        /// </summary>
        /// <param name="itemMemento">The caller's memento (a container class) that will contain the details of the and data to be loaded into the callee..</param>
        void Load(ProjectItemMemento itemMemento);

        /// <summary>
        /// Called after a project has completed the Load().
        /// </summary>
        void WaitForLoadCompletion();

        /// <summary>
        /// The callee should implement this function to return itself to an un-configured state - Typically to be executed before a Load operation.
        /// </summary>
        void Clear();

        /// <summary>
        /// The callee should implement this function to shutdown itself in the most quick and efficient way possible - permenantly.
        /// </summary>
        void SafeShutdown();

        /// <summary>
        /// Called after a project has completed the SafeShutdown().
        /// </summary>
        void WaitForSafeShutdownCompletion();

        /// <summary>
        /// This function is called with the major version of the current data being loaded. Provide a mechanism for returning true if the version is acceptable and im some cases fixing the data being loaded.
        /// </summary>
        /// <param name="dataMajorVer">Current Data Major Version</param>
        bool CheckValidDataVersion(int dataMajorVer);
    }

    #endregion Interfaces
}

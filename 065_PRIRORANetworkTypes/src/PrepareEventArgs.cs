/*
 * Carries display and validity metadata for one control value, and lets that value travel through
 * two serializers. The metadata covers input and output validity, display mode, base colour,
 * units, text legends and a set of ids that have touched it. protobuf-net finds the concrete
 * subclass through the ProtoInclude tags on the class. The DataContract serializer instead calls
 * GetKnownTypes, which returns a shared static set that AddKnownTypes can extend at run time under
 * a lock. Helper methods pick the longest legend that fits a character limit, and ToString builds
 * a one-line diagnostic dump from the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.AudioProcessingAssignerArgs;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.OSC;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.NetworkTypes
{
    // Each ProtoInclude number is the protobuf field tag that marks which subclass follows on the
    // wire, so a tag must stay unique and unchanged once data has been exchanged. The order of
    // these attributes doesn't matter, only the tag values do. protobuf-net numbers these tags in
    // the same space as this class's ProtoMember fields 1 to 7, so a new subtype needs a fresh tag
    // outside both ranges. KnownType names GetKnownTypes by string, so renaming that method
    // quietly detaches the DataContract list.
    [DataContract]
    [KnownType("GetKnownTypes")]
    [ProtoInclude(100, typeof (RealPrepareEventArgs))]
    [ProtoInclude(101, typeof (IntPrepareEventArgs))]
    [ProtoInclude(102, typeof (MeterPrepareEventArgs))]
    [ProtoInclude(104, typeof (MeterGraphPrepareEventArgs))]
    [ProtoInclude(105, typeof (ProcessingOrderPrepareEventArgs))]
    [ProtoInclude(107, typeof (EnumPrepareEventArgs<SampleRate>))]
    [ProtoInclude(106, typeof (EnumPrepareEventArgs<DelayMode>))]
    [ProtoInclude(110, typeof (EnumPrepareEventArgs<eFrameRate>))]
    [ProtoInclude(109, typeof (EnumPrepareEventArgs<LedColourType>))]
    [ProtoInclude(108, typeof (EnumPrepareEventArgs<UnitsSystem>))]
    [ProtoInclude(111, typeof (EnumPrepareEventArgs<AnalogueInputMode>))]
    [ProtoInclude(120, typeof (EnumPrepareEventArgs<SoloBusToFeed>))]
    [ProtoInclude(119, typeof (EnumPrepareEventArgs<ReverbHallERType>))]
    [ProtoInclude(118, typeof (EnumPrepareEventArgs<PhaseScopePeakHoldTime>))]
    [ProtoInclude(123, typeof (EnumPrepareEventArgs<AutomationSceneRecallMode>))]
    [ProtoInclude(122, typeof (EnumPrepareEventArgs<CueManagerMode>))]
    [ProtoInclude(121, typeof (EnumPrepareEventArgs<SyncSource>))]
    [ProtoInclude(114, typeof (EnumPrepareEventArgs<NoteValue>))]
    [ProtoInclude(113, typeof (EnumPrepareEventArgs<ConnectivityMode>))]
    [ProtoInclude(112, typeof (EnumPrepareEventArgs<ChannelSource>))]
    [ProtoInclude(117, typeof (EnumPrepareEventArgs<PhaseScopeMeterType>))]
    [ProtoInclude(116, typeof (EnumPrepareEventArgs<PhaseScopeLeqIntegration>))]
    [ProtoInclude(115, typeof (EnumPrepareEventArgs<PathMainSoloFeedPoint>))]
    [ProtoInclude(163, typeof (EnumPrepareEventArgs<SwapMode>))]
    [ProtoInclude(164, typeof (EnumPrepareEventArgs<LoudnessDisplayMode>))]
    [ProtoInclude(161, typeof (EnumPrepareEventArgs<MultiBandCompSoloSource>))]
    [ProtoInclude(162, typeof (EnumPrepareEventArgs<LoudnessMeterMode>))]
    [ProtoInclude(169, typeof (EnumPrepareEventArgs<KvmDisplayConnections>))]
    [ProtoInclude(170, typeof (EnumPrepareEventArgs<MonitorSectionId>))]
    [ProtoInclude(166, typeof (EnumPrepareEventArgs<LoudnessMeterScaleMax>))]
    [ProtoInclude(168, typeof (EnumPrepareEventArgs<FaderFeelMode>))]
    [ProtoInclude(160, typeof (RegularityRegularPrepareEventArgs))]
    [ProtoInclude(153, typeof (EnumPrepareEventArgs<PathFaderType>))]
    [ProtoInclude(154, typeof (BusFeedPrepareEventArgs))]
    [ProtoInclude(151, typeof (EnumPrepareEventArgs<MiscLevelMode>))]
    [ProtoInclude(152, typeof (EnumPrepareEventArgs<DownMixerAttenuation>))]
    [ProtoInclude(158, typeof (JellyfishGraphPrepareEventArgs))]
    [ProtoInclude(159, typeof (EnumPrepareEventArgs<RedundancyRank>))]
    [ProtoInclude(156, typeof (TimecodeSourcePrepareEventArgs))]
    [ProtoInclude(157, typeof (LissajousGraphPrepareEventArgs))]
    [ProtoInclude(182, typeof (EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>))]
    [ProtoInclude(183, typeof (EnumPrepareEventArgs<AmbisonicsComponentOrdering>))]
    [ProtoInclude(180, typeof (EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>))]
    [ProtoInclude(181, typeof (EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>))]
    [ProtoInclude(186, typeof (EnumPrepareEventArgs<DawAutoMode>))]
    [ProtoInclude(187, typeof (EnumPrepareEventArgs<HibernationState>))]
    [ProtoInclude(184, typeof (EnumPrepareEventArgs<AmbisonicsNormalisation>))]
    [ProtoInclude(185, typeof (EnumPrepareEventArgs<BlacklightPortMode>))]
    [ProtoInclude(179, typeof (EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>))]
    [ProtoInclude(173, typeof (EnumPrepareEventArgs<PathNumberingScheme>))]
    [ProtoInclude(174, typeof (EnumPrepareEventArgs<VideoFormat>))]
    [ProtoInclude(171, typeof (EnumPrepareEventArgs<PathProcessingLocation>))]
    [ProtoInclude(172, typeof (EnumPrepareEventArgs<PathLinkMode>))]
    [ProtoInclude(177, typeof (EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>))]
    [ProtoInclude(178, typeof (DeltaPrepareEventArgs))]
    [ProtoInclude(175, typeof (EnumPrepareEventArgs<TransmissionMode>))]
    [ProtoInclude(176, typeof (EnumPrepareEventArgs<DawType>))]
    [ProtoInclude(165, typeof (EnumPrepareEventArgs<LoudnessUnitsStyle>))]
    [ProtoInclude(149, typeof (EnumPrepareEventArgs<MonitorSectionAFLSource>))]
    [ProtoInclude(150, typeof (EnumPrepareEventArgs<MonitorSectionPFLSource>))]
    [ProtoInclude(197, typeof (EnumPrepareEventArgs<TfAnalyserGraph>))]
    [ProtoInclude(198, typeof (EnumPrepareEventArgs<MonitorSectionFormatComponentSwitchMode>))]
    [ProtoInclude(199, typeof (EnumPrepareEventArgs<AutomationMode>))]
    [ProtoInclude(200, typeof (EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>))]
    [ProtoInclude(201, typeof (EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>))]
    [ProtoInclude(204, typeof (EnumPrepareEventArgs<SnmpAuthenticationProtocol>))]
    [ProtoInclude(205, typeof (EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>))]
    [ProtoInclude(202, typeof (EnumPrepareEventArgs<PhysicalPortMode>))]
    [ProtoInclude(203, typeof (EnumPrepareEventArgs<SnmpPrivacyProtocol>))]
    [ProtoInclude(192, typeof (EnumPrepareEventArgs<PathSelectMode>))]
    [ProtoInclude(190, typeof (EnumPrepareEventArgs<AmbisonicsOrder>))]
    [ProtoInclude(191, typeof (EnumPrepareEventArgs<AmbisonicsDecoderMode>))]
    [ProtoInclude(188, typeof (EnumPrepareEventArgs<HibernationSource>))]
    [ProtoInclude(189, typeof (EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>))]
    [ProtoInclude(195, typeof (EnumPrepareEventArgs<TfAnalyserIrDisplayMode>))]
    [ProtoInclude(196, typeof (EnumPrepareEventArgs<TfAnalyserAveragingMode>))]
    [ProtoInclude(193, typeof (EnumPrepareEventArgs<AutoPanLfoShape>))]
    [ProtoInclude(194, typeof (EnumPrepareEventArgs<TfAnalyserFftLength>))]
    [ProtoInclude(206, typeof (EnumPrepareEventArgs<ScreenID>))]
    [ProtoInclude(218, typeof (EnumPrepareEventArgs<NcGraphicsTopMode>))]
    [ProtoInclude(219, typeof (EnumPrepareEventArgs<DawAutoStatus>))]
    [ProtoInclude(216, typeof (ScrollPrepareEventArgs))]
    [ProtoInclude(217, typeof (EnumPrepareEventArgs<NcGraphicsLowZoneMode>))]
    [ProtoInclude(220, typeof (EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>))]
    [ProtoInclude(223, typeof (EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>))]
    [ProtoContract]
    [ProtoInclude(221, typeof (EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>))]
    [ProtoInclude(222, typeof (EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>))]
    [ProtoInclude(209, typeof (EncryptedTextPrepareEventArgs))]
    [ProtoInclude(210, typeof (EnumPrepareEventArgs<FftOverlayPathFeedPoint>))]
    [ProtoInclude(207, typeof (EnumPrepareEventArgs<DeviceListSortingType>))]
    [ProtoInclude(208, typeof (EnumPrepareEventArgs<DynamicEqTriggerMode>))]
    [ProtoInclude(211, typeof (EnumPrepareEventArgs<FftOverlayControllerType>))]
    [ProtoInclude(214, typeof (EnumPrepareEventArgs<OscDeviceType>))]
    [ProtoInclude(215, typeof (EnumPrepareEventArgs<SoftKeyFunctionType>))]
    [ProtoInclude(212, typeof (EnumPrepareEventArgs<FftOverlaySectionFeedPoint>))]
    [ProtoInclude(213, typeof (EnumPrepareEventArgs<BlitzerNominalRatio>))]
    [ProtoInclude(132, typeof (EnumPrepareEventArgs<PhysicalModel>))]
    [ProtoInclude(131, typeof (EnumPrepareEventArgs<PathLabelLcd>))]
    [ProtoInclude(130, typeof (EnumPrepareEventArgs<PannerDownmix>))]
    [ProtoInclude(135, typeof (EnumPrepareEventArgs<QueryMode>))]
    [ProtoInclude(134, typeof (EnumPrepareEventArgs<SoloChannelDirectInput>))]
    [ProtoInclude(133, typeof (EnumPrepareEventArgs<StereoChannelMonoMode>))]
    [ProtoInclude(126, typeof (EnumPrepareEventArgs<BusCompAttack>))]
    [ProtoInclude(125, typeof (EnumPrepareEventArgs<Model>))]
    [ProtoInclude(124, typeof (EnumPrepareEventArgs<BacklightColour>))]
    [ProtoInclude(129, typeof (EnumPrepareEventArgs<MasterTileMuteUserMode>))]
    [ProtoInclude(128, typeof (EnumPrepareEventArgs<BusCompRatio>))]
    [ProtoInclude(127, typeof (EnumPrepareEventArgs<BusCompRelease>))]
    [ProtoInclude(136, typeof (EnumPrepareEventArgs<ShowMode>))]
    [ProtoInclude(145, typeof (EnumPrepareEventArgs<StudioMonitorSoloSource>))]
    [ProtoInclude(144, typeof (EnumPrepareEventArgs<GeneratorFunction>))]
    [ProtoInclude(143, typeof (EnumPrepareEventArgs<StereoIdentGainOption>))]
    [ProtoInclude(148, typeof (EnumPrepareEventArgs<MonitorSectionMainMonitorSource>))]
    [ProtoInclude(147, typeof (EnumPrepareEventArgs<MonitorSectionMainMonitorMode>))]
    [ProtoInclude(146, typeof (EnumPrepareEventArgs<StudioMonitorMonitorSource>))]
    [ProtoInclude(139, typeof (EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>))]
    [ProtoInclude(138, typeof (EnumPrepareEventArgs<BassManagementFilterOrder>))]
    [ProtoInclude(137, typeof (EnumPrepareEventArgs<StereoMonitoringLegChoice>))]
    [ProtoInclude(142, typeof (EnumPrepareEventArgs<StereoIdentType>))]
    [ProtoInclude(141, typeof (EnumPrepareEventArgs<DynamicsFilterType>))]
    [ProtoInclude(140, typeof (EnumPrepareEventArgs<AutoBpmSignalType>))]
    public class PrepareEventArgs : AssignerArgs, ICloneable
    {
        // Set of types the DataContract serializer may meet where a PrepareEventArgs is declared,
        // handed out through GetKnownTypes. It is kept apart from the ProtoInclude list above and
        // is not identical to it: it also holds the nested
        // MeterPrepareEventArgs.DspPeakSourceInfo, the non-generic EnumPrepareEventArgs,
        // RestrictedRealPrepareEventArgs and DelayedValueRealPrepareEventArgs. A new subtype
        // therefore has to be added in both places to travel over both serializers. Being a
        // HashSet, a type listed twice is stored once. The set is shared static state, and the
        // code below locks on the set itself.
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>
        {
            typeof (RealPrepareEventArgs),
            typeof (IntPrepareEventArgs),
            typeof (MeterPrepareEventArgs),
            typeof (MeterPrepareEventArgs.DspPeakSourceInfo),
            typeof (MeterGraphPrepareEventArgs),
            typeof (ProcessingOrderPrepareEventArgs),
            typeof (EnumPrepareEventArgs),
            typeof (EnumPrepareEventArgs<DelayMode>),
            typeof (EnumPrepareEventArgs<SampleRate>),
            typeof (EnumPrepareEventArgs<UnitsSystem>),
            typeof (EnumPrepareEventArgs<LedColourType>),
            typeof (EnumPrepareEventArgs<eFrameRate>),
            typeof (EnumPrepareEventArgs<AnalogueInputMode>),
            typeof (EnumPrepareEventArgs<ChannelSource>),
            typeof (EnumPrepareEventArgs<ConnectivityMode>),
            typeof (EnumPrepareEventArgs<NoteValue>),
            typeof (EnumPrepareEventArgs<PathMainSoloFeedPoint>),
            typeof (EnumPrepareEventArgs<PhaseScopeLeqIntegration>),
            typeof (EnumPrepareEventArgs<PhaseScopeMeterType>),
            typeof (EnumPrepareEventArgs<PhaseScopePeakHoldTime>),
            typeof (EnumPrepareEventArgs<ReverbHallERType>),
            typeof (EnumPrepareEventArgs<SoloBusToFeed>),
            typeof (EnumPrepareEventArgs<SyncSource>),
            typeof (EnumPrepareEventArgs<CueManagerMode>),
            typeof (EnumPrepareEventArgs<AutomationSceneRecallMode>),
            typeof (EnumPrepareEventArgs<BacklightColour>),
            typeof (EnumPrepareEventArgs<Model>),
            typeof (EnumPrepareEventArgs<BusCompAttack>),
            typeof (EnumPrepareEventArgs<BusCompRelease>),
            typeof (EnumPrepareEventArgs<BusCompRatio>),
            typeof (EnumPrepareEventArgs<MasterTileMuteUserMode>),
            typeof (EnumPrepareEventArgs<PannerDownmix>),
            typeof (EnumPrepareEventArgs<PathLabelLcd>),
            typeof (EnumPrepareEventArgs<PathProcessingLocation>),
            typeof (EnumPrepareEventArgs<PhysicalModel>),
            typeof (EnumPrepareEventArgs<StereoChannelMonoMode>),
            typeof (EnumPrepareEventArgs<SoloChannelDirectInput>),
            typeof (EnumPrepareEventArgs<QueryMode>),
            typeof (EnumPrepareEventArgs<ShowMode>),
            typeof (EnumPrepareEventArgs<StereoMonitoringLegChoice>),
            typeof (EnumPrepareEventArgs<BassManagementFilterOrder>),
            typeof (EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>),
            typeof (EnumPrepareEventArgs<AutoBpmSignalType>),
            typeof (EnumPrepareEventArgs<DynamicsFilterType>),
            typeof (EnumPrepareEventArgs<StereoIdentType>),
            typeof (EnumPrepareEventArgs<StereoIdentGainOption>),
            typeof (EnumPrepareEventArgs<GeneratorFunction>),
            typeof (EnumPrepareEventArgs<StudioMonitorSoloSource>),
            typeof (EnumPrepareEventArgs<StudioMonitorMonitorSource>),
            typeof (EnumPrepareEventArgs<MonitorSectionMainMonitorMode>),
            typeof (EnumPrepareEventArgs<MonitorSectionMainMonitorSource>),
            typeof (EnumPrepareEventArgs<MonitorSectionAFLSource>),
            typeof (EnumPrepareEventArgs<MonitorSectionPFLSource>),
            typeof (EnumPrepareEventArgs<MiscLevelMode>),
            typeof (EnumPrepareEventArgs<DownMixerAttenuation>),
            typeof (EnumPrepareEventArgs<PathFaderType>),
            typeof (BusFeedPrepareEventArgs),
            typeof (TimecodeSourcePrepareEventArgs),
            typeof (LissajousGraphPrepareEventArgs),
            typeof (JellyfishGraphPrepareEventArgs),
            typeof (EnumPrepareEventArgs<RedundancyRank>),
            typeof (RegularityRegularPrepareEventArgs),
            typeof (EnumPrepareEventArgs<MultiBandCompSoloSource>),
            typeof (EnumPrepareEventArgs<LoudnessMeterMode>),
            typeof (EnumPrepareEventArgs<SwapMode>),
            typeof (EnumPrepareEventArgs<LoudnessDisplayMode>),
            typeof (EnumPrepareEventArgs<LoudnessUnitsStyle>),
            typeof (EnumPrepareEventArgs<LoudnessMeterScaleMax>),
            typeof (EnumPrepareEventArgs<FaderFeelMode>),
            typeof (EnumPrepareEventArgs<KvmDisplayConnections>),
            typeof (RestrictedRealPrepareEventArgs),
            typeof (EnumPrepareEventArgs<MonitorSectionId>),
            typeof (EnumPrepareEventArgs<PathLinkMode>),
            typeof (EnumPrepareEventArgs<PathNumberingScheme>),
            typeof (EnumPrepareEventArgs<VideoFormat>),
            typeof (EnumPrepareEventArgs<TransmissionMode>),
            typeof (EnumPrepareEventArgs<DawType>),
            typeof (EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>),
            typeof (DeltaPrepareEventArgs),
            typeof (EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>),
            typeof (EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>),
            typeof (EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>),
            typeof (EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>),
            typeof (EnumPrepareEventArgs<AmbisonicsComponentOrdering>),
            typeof (EnumPrepareEventArgs<AmbisonicsNormalisation>),
            typeof (EnumPrepareEventArgs<BlacklightPortMode>),
            typeof (EnumPrepareEventArgs<DawAutoMode>),
            typeof (EnumPrepareEventArgs<HibernationState>),
            typeof (EnumPrepareEventArgs<HibernationSource>),
            typeof (EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>),
            typeof (EnumPrepareEventArgs<AmbisonicsOrder>),
            typeof (EnumPrepareEventArgs<AmbisonicsDecoderMode>),
            typeof (EnumPrepareEventArgs<PathSelectMode>),
            typeof (EnumPrepareEventArgs<AutoPanLfoShape>),
            typeof (EnumPrepareEventArgs<TfAnalyserFftLength>),
            typeof (EnumPrepareEventArgs<TfAnalyserIrDisplayMode>),
            typeof (EnumPrepareEventArgs<TfAnalyserAveragingMode>),
            typeof (EnumPrepareEventArgs<TfAnalyserGraph>),
            typeof (EnumPrepareEventArgs<MonitorSectionFormatComponentSwitchMode>),
            typeof (EnumPrepareEventArgs<AutomationMode>),
            typeof (EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>),
            typeof (EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>),
            typeof (EnumPrepareEventArgs<PhysicalPortMode>),
            typeof (EnumPrepareEventArgs<SnmpPrivacyProtocol>),
            typeof (EnumPrepareEventArgs<SnmpAuthenticationProtocol>),
            typeof (EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>),
            typeof (EnumPrepareEventArgs<ScreenID>),
            typeof (EnumPrepareEventArgs<DeviceListSortingType>),
            typeof (EnumPrepareEventArgs<DynamicEqTriggerMode>),
            typeof (EncryptedTextPrepareEventArgs),
            typeof (EnumPrepareEventArgs<FftOverlayPathFeedPoint>),
            typeof (EnumPrepareEventArgs<FftOverlayControllerType>),
            typeof (EnumPrepareEventArgs<FftOverlaySectionFeedPoint>),
            typeof (EnumPrepareEventArgs<BlitzerNominalRatio>),
            typeof (EnumPrepareEventArgs<OscDeviceType>),
            typeof (EnumPrepareEventArgs<SoftKeyFunctionType>),
            typeof (ScrollPrepareEventArgs),
            typeof (EnumPrepareEventArgs<NcGraphicsLowZoneMode>),
            typeof (EnumPrepareEventArgs<NcGraphicsTopMode>),
            typeof (EnumPrepareEventArgs<DawAutoStatus>),
            typeof (EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>),
            typeof (EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>),
            typeof (DelayedValueRealPrepareEventArgs),
            typeof (EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>),
            typeof (EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>)
        };

        public PrepareEventArgs()
        {
            // Every enum property gets an explicit "unknown" or "not set" member rather than the
            // enum's default value. That way a new instance reports no information until a
            // producer fills it in, whatever member happens to sit at zero.
            InputValid = InputValidity.InputValidUnknown;
            OutputValid = OutputValidity.OutputValidUnknown;
            DisplayAs = DisplayAs.DisplayAsUnknown;
            BaseColour = LedColourType.NotSet;
            DisplayUnits = DisplayUnits.DisplayUnitsUnknown;
            // Null rather than an empty set, so IsTouched reads false and ToString appends no
            // bracket for a fresh instance. Legends is left null too, which the legend helpers
            // turn into an empty string.
            TouchedBy = null;
        }

        // Lets other code register more DataContract-visible types after startup. Only serializers
        // that call GetKnownTypes after the registration can see the new types. The two asserts
        // check that the array and each element are non-null before the shared set is touched.
        public static void AddKnownTypes(params Type[] types)
        {
            PriroraAssert.Assert(types != null, "types != null");
            PriroraAssert.Assert(PriroraAssert.ForAll(types, type => type != null), "PriroraAssert.ForAll(types, type => type != null)");

            // The lock on the set serialises concurrent registrations, because HashSet is not safe
            // for simultaneous writers. GetKnownTypes takes the same lock.
            lock (s_knownTypes)
            {
                s_knownTypes.AddRange(types);
            }
        }

        // Static method found by the string in the KnownType attribute, so its name and static
        // signature are part of that contract. It returns the live set object, not a snapshot, so
        // later AddKnownTypes calls show up in it. The lock covers only fetching the reference:
        // enumeration by the serializer happens after the lock has been released.
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                return s_knownTypes;
            }
        }

        // Each property carries both a ProtoMember number and a DataMember attribute, so it goes
        // through either serializer. The numbers 1 to 7 are wire identifiers, and changing one
        // breaks compatibility with data already written.
        [ProtoMember(1)]
        [DataMember]
        public InputValidity InputValid { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public OutputValidity OutputValid { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public PRIRORA.NetworkTypes.DisplayAs DisplayAs { get; set; }

        [ProtoMember(4)]
        [DataMember]
        public LedColourType BaseColour { get; set; }

        [ProtoMember(5)]
        [DataMember]
        public PRIRORA.NetworkTypes.DisplayUnits DisplayUnits { get; set; }

        // May be null. LegendNotLongerThan treats a null array as having no legends and returns an
        // empty string, but each element that is present must be non-null.
        [ProtoMember(6)]
        [DataMember]
        public string[] Legends { get; set; }

        // Ids of whatever has touched the value. TouchedByDiagString casts each one to SurfaceId
        // to print it. A null set and an empty set both count as untouched for IsTouched.
        [ProtoMember(7)]
        [DataMember]
        public HashSet<short> TouchedBy { get; set; }

        public bool IsTouched
        {
            get
            {
                // The property is read once into a local, so the null check and Count act on the
                // same set even if TouchedBy is reassigned on another thread between the two
                // reads.
                var p = TouchedBy;
                return p != null && p.Count > 0;
            }
        }

        /// <summary>
        /// Returns the longest <see cref="Legends"/> string, over all indices
        /// </summary>
        public string LongestLegend()
        {
            // int.MaxValue removes the length cap, so every legend qualifies and the result is
            // simply the first legend of the greatest length.
            return this.LegendNotLongerThan(int.MaxValue);
        }

        /// <summary>
        /// Returns the longest legend, willing to go as large as a limit
        /// </summary>
        /// <param name="maxChars">the maximum number of characters</param>
        public string LegendNotLongerThan(int maxChars)
        {
            // Passes this instance's Legends to the static overload, which holds the selection
            // logic and the null handling.
            return LegendNotLongerThan(Legends, maxChars);
        }

        // A single linear scan that keeps the first legend whose length is the largest one not
        // above maxChars. Take legends {"Gain", "Trim", "Level"} with maxChars 4: "Gain" is taken
        // at length 4, "Trim" ties and loses because the comparison is strict, and "Level" at
        // length 5 is over the limit, so the result is "Gain". With maxChars 0 or below, nothing
        // qualifies and the result is empty.
        public static string LegendNotLongerThan(string[] legends, int maxChars)
        {
            if (legends == null)
                return string.Empty;

            // The empty candidate with length 0 is the fallback result. It is returned when the
            // array is empty, when every legend is longer than maxChars, or when every legend is
            // itself empty, since a length of 0 never beats candidateLen.
            var candidate = string.Empty;
            int candidateLen = 0;

            for (int n = 0, nMax = legends.Length; n < nMax; n++)
            {
                var thisOne = legends[n];
                // An element that is null throws here when its Length is read, so callers must not
                // put null entries in the array.
                var len = thisOne.Length;
                // Both conditions must hold: the legend must be strictly longer than the current
                // best and must fit the limit. Because of the strict comparison, earlier legends
                // win ties.
                if (candidateLen < len && len <= maxChars)
                {
                    candidate = thisOne;
                    candidateLen = len;
                }
            }

            return candidate;
        }


        // Joins the ids with no separator between them, each cast to SurfaceId. Enum formatting
        // gives the member name, or the bare number when no member has that value. HashSet
        // enumeration order is unspecified, so the order of names in the output is not guaranteed.
        // A null set gives an empty string, and so does an empty set.
        public static string TouchedByDiagString(HashSet<short> touchedBy)
        {
            if (touchedBy == null)
                return "";

            return touchedBy.Aggregate("", (current, surfaceId) => current + (SurfaceId) surfaceId);
        }

        /// <summary>
        /// Readable Dump
        /// </summary>
        public override string ToString()
        {
            // A space-separated dump for diagnostics, prefixed by the base class's own text. The
            // TouchedBy bracket is left out entirely when the set is null, but an empty set still
            // prints as "[]".
            return base.ToString() + " " +
                   this.InputValid + " " +
                   this.OutputValid + " " +
                   this.DisplayAs + " " +
                   this.BaseColour + " " +
                   this.DisplayUnits + " [" +
                   Legends.AsString(false, true, " ") + "] " +
                   (this.TouchedBy == null ? "" : "[" + TouchedByDiagString(this.TouchedBy) + "]");
        }
    }
}

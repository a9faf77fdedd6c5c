/*
 * Supplies a single shared hardware configuration built entirely from literals in code rather than
 * read from storage. A static instance is created at type initialization with a one-element
 * configuration array, and Current returns the first element of that array. Callers going through
 * Instance therefore always get the same HardwareConfiguration object. The array is private and is
 * assigned only in that initializer, so the default L500 layout and DSP figures are the only
 * configuration this type hands out.
 */
namespace PRIRORA.TalbeVik
{
    using System;

    using PRIRORA.NetworkTypes;

    [Obsolete("This class is deprecated, please use PriroraCommon.ConsoleHardwareConfigStore instead")] 
    public class HardwareConfigurationFile
    {
        /// <summary>
        /// Backing array for Configurations; only the static initializer assigns it.
        /// </summary>
        private HardwareConfiguration[] configurations;

        /// <summary>
        /// Built once when the type initializes, so CreateDefaultConfiguration runs a single time.
        /// Current hands back this shared object itself, so changes a caller makes to its public
        /// fields are seen by every other caller.
        /// </summary>
        private static readonly HardwareConfigurationFile instance = new HardwareConfigurationFile
            {
                Configurations = new[] { CreateDefaultConfiguration() }
            };

        /// <summary>
        /// The parameterless constructor leaves the configuration array unset; only the static
        /// instance is populated.
        /// </summary>
        public HardwareConfigurationFile()
        {
        }

        private HardwareConfiguration[] Configurations
        {
            get
            {
                return configurations;
            }
            set 
            {
                configurations = value;
            }
        }

        public HardwareConfiguration Current
        {
            get 
            {
                // Reads element 0, the only entry the static initializer stores.
                return Configurations[0];
            }
        }

        /// <summary>
        /// Reading this the first time triggers type initialization, which builds the default
        /// configuration.
        /// </summary>
        public static HardwareConfigurationFile Instance
        {
            get 
            {
                return instance;
            }
        }

        private static HardwareConfiguration CreateDefaultConfiguration()
        {
            HardwareConfiguration configuration = new HardwareConfiguration();
            // Name and Model are both set explicitly; the pair L500 and Model.L500 is the same
            // mapping OnDeserialized derives for old records.
            configuration.Name = "L500";
            configuration.Model = Model.L500;
            // Version 2 matches HardwareConfiguration.CurrentVersion, so the legacy Name-to-Model
            // upgrade would leave this record unchanged if it were serialized and read back.
            configuration.Version = 2;
            // Five tiles on a two-row grid: row 1 holds columns 0 to 2, and row 0 holds columns 0
            // and 2, leaving row 0 column 1 free for the single screen. The array order here is
            // not positional; use OrderedTiles for row-major order.
            configuration.Tiles = new[]
                {
                    new Tile
                        {
                            // HexID values are four-character strings, printed as given after id=
                            // by HardwareConfiguration.ToString.
                            HexID = "0100", 
                            Row = 1, 
                            Column = 1, 
                            Name = "Fader Tile 1"
                        },
                    new Tile
                        {
                            HexID = "0101", 
                            Row = 1, 
                            Column = 0, 
                            Name = "Fader Tile 2"
                        },
                    new Tile
                        {
                            HexID = "0102", 
                            Row = 0, 
                            Column = 0, 
                            Name = "Fader Tile 3"
                        },
                    new Tile
                        {
                            HexID = "0201", 
                            Row = 1, 
                            Column = 2, 
                            Name = "Master Tile"
                        },
                    new Tile
                        {
                            HexID = "0300", 
                            Row = 0, 
                            Column = 2, 
                            Name = "Control Tile"
                        }
                };
            // The one screen fills the gap at row 0, column 1, between Fader Tile 3 and Control
            // Tile.
            configuration.Screens = new[]
                {
                    new Screen { Row = 0, Column = 1 },
                };
            // DSP figures are fixed literals. HardwareVariant 1 matches the variant assumed when
            // upgrading old records, TotalAvailableResource is 7.0, and each effect type gets a
            // fractional value alongside a separate Num count. HardwareConfiguration.ToString
            // reports only TotalAvailableResource from this block.
            configuration.DSP = new DSP
                {
                    HardwareVariant = 1,
                    NumSampleMeters = 1771,
                    NumAdders = 239,
                    NumFaders = 241,
                    NumEQs = 382,
                    NumAllPasses = 191,
                    NumComps = 155,
                    NumGates = 155,
                    NumLongDelays = 191,
                    NumBuses = 239,
                    TotalAvailableResource = 7.0,
                    NoType = 0.0,
                    FuncGen = 0.06,
                    GraphicEQ = 0.0729,
                    Reverb = 0.2690,
                    DeEsser = 0.15,
                    ParametricEQ = 0.033,
                    Parametric6EQ = 0.0277,
                    BusComp = 0.06,
                    SimpleDelay = 0.11,
                    ShortSimpleDelay = 0.11,
                    MultiTapDelay = 0.465,
                    Multi4TapDelay = 0.335,
                    Multi2TapDelay = 0.210,
                    DynamicEQ = 0.499,
                    DynamicEQ2 = 0.368,
                    DynamicEQ1 = 0.260,
                    ChorusVocal = 0.460,
                    ChorusGuitar = 0.420,
                    ChorusStereo = 0.380,
                    ChorusBandSplit = 0.370,
                    DeNoiser = 0.510,
                    PhaserClassic = 0.225,
                    FlangerClassic = 0.165,
                    FlangerEnvelope = 0.150,
                    FlangerBandsplit = 0.470,
                    FlangerPanning = 0.270,
                    ListenMicComp = 0.125,
                    PitchShifter = 0.115,
                    VHD = 0.075,
                    TransientShaper = 0.065,
                    Enhancer = 0.115,
                    RTA = 0.330,
                    FFTAnalyser = 0.290,
                    ReverbGated = 0.874,
                    ReverbHall = 0.699,
                    ReverbHallRecordingRoom = 0.583,
                    ReverbHallStadium = 0.699,
                    ReverbHallCathedral = 0.699,
                    ReverbHallTight = 0.583,
                    ReverbHallAmbient = 0.466,
                    ReverbPlate = 0.349,
                    SPLMeter = 0.085,
                    AutoGain4 = 0.140,
                    AutoGain8 = 0.140,
                    AutoGain12 = 0.140,
                    DrawEQ = 0.0448,
                    MultiBandComp = 0.205,
                    RackGate = 0.140,
                    ReverbDegen = 0.269,
                    LissajousPhaseScope = 0.200,
                    JellyfishPhaseScope = 0.250,
                    AmpCab = 0.375,
                    BassAmp = 0.425,
                    TapeEcho = 0.425,
                    MEq8 = 0.0307,
                    MEq16 = 0.0448,
                    MEq24 = 0.0603,
                    PingPongDelay = 0.100,
                    StereoMonitoring = 0.070,
                    MultiFormatMonitoring = 0.200,
                    NumFuncGens = 48,
                    NumGraphicEQs = 96,
                    NumReverbs = 26,
                    NumDeEssers = 46,
                    NumParametricEQs = 212,
                    NumParametric6EQs = 252,
                    NumBusComps = 48,
                    NumShortSimpleDelays = 63,
                    NumSimpleDelays = 16,
                    NumMultiTapDelays = 8,
                    NumMulti4TapDelays = 8,
                    NumMulti2TapDelays = 8,
                    NumDynamicEQs = 14,
                    NumDynamicEQ2s = 19,
                    NumDynamicEQ1s = 26,
                    NumChorusVocals = 15,
                    NumChorusGuitars = 16,
                    NumChorusStereos = 18,
                    NumChorusBandSplits = 18,
                    NumDeNoisers = 13,
                    NumPhaserClassics = 31,
                    NumFlangerClassics = 42,
                    NumFlangerEnvelopes = 46,
                    NumFlangerBandsplits = 14,
                    NumFlangerPannings = 25,
                    NumListenMicComps = 48,
                    NumPitchShifters = 48,
                    NumVHDs = 48,
                    NumTransientShapers = 48,
                    NumEnhancers = 48,
                    NumRTAs = 21,
                    NumFFTAnalysers = 8,
                    NumReverbGateds = 8,
                    NumReverbHalls = 4,
                    NumReverbHallRecordingRooms = 12,
                    NumReverbHallStadiums = 10,
                    NumReverbHallCathedrals = 10,
                    NumReverbHallTights = 12,
                    NumReverbHallAmbients = 15,
                    NumReverbPlates = 20,
                    NumSPLMeters = 8,
                    NumAutoGain4s = 12,
                    NumAutoGain8s = 6,
                    NumAutoGain12s = 4,
                    NumDrawEQs = 156,
                    NumMultiBandComps = 34,
                    NumRackGates = 48,
                    NumReverbDegens = 26,
                    NumLissajousPhaseScopes = 8,
                    NumJellyfishPhaseScopes = 8,
                    NumAmpCabs = 18,
                    NumBassAmps = 16,
                    NumTapeEchos = 8,
                    NumMEq8s = 228,
                    NumMEq16s = 156,
                    NumMEq24s = 116,
                    NumPingPongDelays = 16,
                    NumStereoMonitorings = 96,
                    NumMultiFormatMonitorings = 32
                };

            // Each call builds a new object graph, but the only caller shown is the static
            // initializer, so this runs once.
            return configuration;
        }
    }
}

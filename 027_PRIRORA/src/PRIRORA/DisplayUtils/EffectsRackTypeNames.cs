/*
 * Turns EffectsRackType values into display strings. FullDisplayName gives each type a standalone
 * label. MenuContextDisplayName gives a shorter label that keeps only what sets a variant apart
 * within its family, and falls back to the full label for every type it does not list. Both are
 * extension methods on the enum, and both end in a default branch, so a value with no case still
 * gets a string rather than an exception.
 */
using System.Text;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class EffectsRackTypeNames
    {
        /// <summary>
        /// Looks the value up with one case per type. Labels are free text and often differ from
        /// the identifier: for example, GFlex32Band gives "32-Filter G-Flex EQ", with the count
        /// moved to the front.
        /// </summary>
        public static string FullDisplayName(this EffectsRackType effectsRackType)
        {
            switch (effectsRackType)
            {
                case (EffectsRackType.None): return "None";
                case (EffectsRackType.Blank): return "Blank";
                // The other GFlex sizes follow the same pattern further down: 8, 16 and 24 filters
                // each get their own label with the count first.
                case (EffectsRackType.GFlex32Band): return "32-Filter G-Flex EQ";
                case (EffectsRackType.LeVerb): return "LeVerb";
                case (EffectsRackType.DeEsser): return "De-Esser";
                case (EffectsRackType.PEQ10Band): return "10-Band P-EQ";
                case (EffectsRackType.PEQ6Band): return "6-Band P-EQ";
                case (EffectsRackType.BusComp): return "Bus Comp";
                case (EffectsRackType.LongEcho): return "Long Echo Delay";
                case (EffectsRackType.ShortEcho): return "Short Echo Delay";
                case (EffectsRackType.MtDelay6Tap): return "6-Tap MT-Delay";
                case (EffectsRackType.MtDelay4Tap): return "4-Tap MT-Delay";
                case (EffectsRackType.MtDelay2Tap): return "2-Tap MT-Delay";
                case (EffectsRackType.DynEQ4Band): return "4-Band Dyn-EQ";
                case (EffectsRackType.DynEQ2Band): return "2-Band Dyn-EQ";
                // The Deesser part of the identifier does not appear in this label; only the band
                // count and Dyn-EQ do.
                case (EffectsRackType.DynEQ1BandDeesser): return "1-Band Dyn-EQ";
                case (EffectsRackType.FunctionGenerator): return "Function Generator";
                case (EffectsRackType.VocalChorus): return "Vocal Chorus";
                case (EffectsRackType.GuitarChorus): return "Guitar Chorus";
                case (EffectsRackType.StereoChorus): return "Stereo Chorus";
                case (EffectsRackType.BandSplitChorus): return "Band-Split Chorus";
                // Label and identifier differ entirely here: UniversalFilter is shown as
                // "De-Noiser", so the enum name will not appear in the displayed text.
                case (EffectsRackType.UniversalFilter): return "De-Noiser";
                case (EffectsRackType.ClassicPhaser): return "Classic Phaser";
                case (EffectsRackType.ClassicFlanger): return "Classic Flanger";
                case (EffectsRackType.EnvelopeFlanger): return "Envelope Flanger";
                case (EffectsRackType.BandSplitFlanger): return "Band-Split Flanger";
                case (EffectsRackType.PanningFlanger): return "Panning Flanger";
                case (EffectsRackType.ListenMicComp): return "Listen Mic Comp";
                case (EffectsRackType.PitchShifter): return "Pitch Shifter";
                case (EffectsRackType.VHDSaturator): return "VHD Saturator";
                case (EffectsRackType.TransientShaper): return "Transient Shaper";
                case (EffectsRackType.RtaAnalyser): return "RTA Analyser";
                case (EffectsRackType.Spectralyser): return "Spectra-lyser";
                case (EffectsRackType.GatedVerb): return "Gated Verb";
                case (EffectsRackType.ErVerbAll): return "ER-Verb";
                // The ER-Verb variants put the room name before "ER-Verb", while ErVerbAll shows
                // the bare family name.
                case (EffectsRackType.ErVerbRecRoom): return "RecRoom ER-Verb";
                case (EffectsRackType.ErVerbStadium): return "Stadium ER-Verb";
                case (EffectsRackType.ErVerbCathedral): return "Cathedral ER-Verb";
                case (EffectsRackType.ErVerbTight): return "Tight ER-Verb";
                case (EffectsRackType.ErVerbAmbient): return "Ambient ER-Verb";
                case (EffectsRackType.PlateVerb): return "Plate Verb";
                case (EffectsRackType.SplMeter): return "SPL Meter";
                case (EffectsRackType.Automix4): return "4-Wide Automix";
                case (EffectsRackType.Automix8): return "8-Wide Automix";
                case (EffectsRackType.Automix12): return "12-Wide Automix";
                case (EffectsRackType.Automix16): return "16-Wide Automix";
                case (EffectsRackType.Automix24): return "24-Wide Automix";
                case (EffectsRackType.ContourEq): return "Contour-EQ";
                case (EffectsRackType.MultibandComp): return "Multi-Band Comp";
                case (EffectsRackType.Gate): return "Gate";
                case (EffectsRackType.DegenerateVerb): return "Degen Verb";
                // Both phase-scope variants fall through to one label, so the stereo and surround
                // versions read the same.
                case (EffectsRackType.PhaseScopeStereo):
                case (EffectsRackType.PhaseScopeSurround): return "Phase-Scope";
                case (EffectsRackType.AmpCabinet): return "Amp Cabinet";
                case (EffectsRackType.BassAmp): return "Bass Amp";
                case (EffectsRackType.TapeEcho): return "Tape Echo";
                case (EffectsRackType.GFlex8Band): return "8-Filter G-Flex EQ";
                case (EffectsRackType.GFlex16Band): return "16-Filter G-Flex EQ";
                case (EffectsRackType.GFlex24Band): return "24-Filter G-Flex EQ";
                case (EffectsRackType.PingPongDelay): return "Ping Pong Delay";
                case (EffectsRackType.StereoMonitoring): return "Stereo Monitoring";
                case (EffectsRackType.MultiFormatMonitoring): return "Multi Format Monitoring";
                case (EffectsRackType.AutoBPM): return "Auto BPM";
                case (EffectsRackType.AllPass): return "All Pass";
                // This is the same label as FunctionGenerator above, so the two function generator
                // types cannot be told apart by this name alone.
                case (EffectsRackType.FunctionGeneratorStereo): return "Function Generator";
                // The surround tone generator is labelled with "5.1", while the stereo one uses
                // the word Stereo.
                case (EffectsRackType.ToneGenSurround): return "5.1 Tone Generator";
                case (EffectsRackType.ToneGenStereo): return "Stereo Tone Generator";
                case (EffectsRackType.UpMixer): return "Up Mixer";
                // The down mixers are labelled "1.0" and "2.0" before DownMixer, matching the 1
                // and 2 in their identifiers.
                case (EffectsRackType.DownMixer1): return "1.0 DownMixer";
                case (EffectsRackType.DownMixer2): return "2.0 DownMixer";
                case (EffectsRackType.SimpleShortDelay): return "Short Simple Delay";
                case (EffectsRackType.SimpleLongDelay): return "Long Simple Delay";
                case (EffectsRackType.LoudnessMeter): return "Loudness Meter";
                case (EffectsRackType.TruePeakMeter): return "True Peak Meter";
                case (EffectsRackType.SummingModule): return "Summing Module";
                case (EffectsRackType.SubmoniX): return "SubmoniX";
                case (EffectsRackType.AmbisonicsEncoder): return "Ambisonics Encoder";
                case (EffectsRackType.AmbisonicsDecoder): return "Ambisonics Decoder";
                case (EffectsRackType.AmbisonicsDecoderV2): return "Ambisonics Decoder v2";
                case (EffectsRackType.AutoPan): return "Auto Pan";
                case (EffectsRackType.TransferFunction): return "Transfer Function Analyser";
                // AmbisonicsTranscoder is shown as "360 Transcoder" rather than by its Ambisonics
                // name.
                case (EffectsRackType.AmbisonicsTranscoder): return "360 Transcoder";
                case (EffectsRackType.SignalDetector): return "Signal Detector";
                case (EffectsRackType.BBCPPM): return "BBC PPM";
                case (EffectsRackType.Ambisonics3DEncoderS): return "Binaural 3D Encoder - S";
                case (EffectsRackType.Ambisonics3DEncoderM): return "Binaural 3D Encoder - M";
                case (EffectsRackType.Ambisonics3DEncoderL): return "Binaural 3D Encoder - L";
                case (EffectsRackType.MatrixMixerS): return "Matrix Mixer - S";
                case (EffectsRackType.MatrixMixerL): return "Matrix Mixer - L";
                case (EffectsRackType.BlitzerPlugin): return "Blitzer";
                case (EffectsRackType.SourcererPlugin): return "Sourcerer";
                // Any member without a case shows as Enum.ToString. That is its identifier, or the
                // number itself for a cast integer that names no member.
                default: return effectsRackType.ToString();
            }
        }

        /// <summary>
        /// Returns only the part of the full label that tells a variant from its siblings. For
        /// example, MtDelay6Tap gives "6-Tap" here but "6-Tap MT-Delay" from FullDisplayName.
        /// </summary>
        public static string MenuContextDisplayName(this EffectsRackType effectsRackType)
        {
            switch (effectsRackType)
            {
                // The GFlex, PEQ, MT-Delay and Dyn-EQ cases keep only the band, filter or tap
                // count from the full label.
                case (EffectsRackType.GFlex32Band): return "32-Filter";
                case (EffectsRackType.PEQ10Band): return "10-Band";
                case (EffectsRackType.PEQ6Band): return "6-Band";
                case (EffectsRackType.BusComp): return "Bus";
                case (EffectsRackType.LongEcho): return "Long";
                case (EffectsRackType.ShortEcho): return "Short";
                case (EffectsRackType.MtDelay6Tap): return "6-Tap";
                case (EffectsRackType.MtDelay4Tap): return "4-Tap";
                case (EffectsRackType.MtDelay2Tap): return "2-Tap";
                case (EffectsRackType.DynEQ4Band): return "4-Band";
                case (EffectsRackType.DynEQ2Band): return "2-Band";
                case (EffectsRackType.DynEQ1BandDeesser): return "1-Band";
                case (EffectsRackType.VocalChorus): return "Vocal";
                case (EffectsRackType.GuitarChorus): return "Guitar";
                case (EffectsRackType.StereoChorus): return "Stereo";
                // "Band-Split" is returned for both BandSplitChorus and BandSplitFlanger. "Short"
                // and "Long" are likewise returned for both the echo and the simple delay types,
                // so a short label alone is not unique across families.
                case (EffectsRackType.BandSplitChorus): return "Band-Split";
                case (EffectsRackType.ClassicFlanger): return "Classic";
                case (EffectsRackType.EnvelopeFlanger): return "Envelope";
                case (EffectsRackType.BandSplitFlanger): return "Band-Split";
                case (EffectsRackType.PanningFlanger): return "Panning";
                case (EffectsRackType.ListenMicComp): return "Listen Mic";
                // ErVerbAll becomes "All" here, though its full label is just "ER-Verb".
                case (EffectsRackType.ErVerbAll): return "All";
                case (EffectsRackType.ErVerbRecRoom): return "RecRoom";
                case (EffectsRackType.ErVerbStadium): return "Stadium";
                case (EffectsRackType.ErVerbCathedral): return "Cathedral";
                case (EffectsRackType.ErVerbTight): return "Tight";
                case (EffectsRackType.ErVerbAmbient): return "Ambient";
                case (EffectsRackType.MultibandComp): return "Multi-Band";
                // Amp Cabinet and Bass Amp return the same text as their full labels.
                case (EffectsRackType.AmpCabinet): return "Amp Cabinet";
                case (EffectsRackType.BassAmp): return "Bass Amp";
                case (EffectsRackType.GFlex8Band): return "8-Filter";
                case (EffectsRackType.GFlex16Band): return "16-Filter";
                case (EffectsRackType.GFlex24Band): return "24-Filter";
                // Automix4, Automix8 and Automix12 all collapse to "Automix", dropping the width.
                // Automix16 and Automix24 are not listed, so they fall to the default and keep
                // "16-Wide Automix" and "24-Wide Automix".
                case (EffectsRackType.Automix4): return "Automix";
                case (EffectsRackType.Automix8): return "Automix";
                case (EffectsRackType.Automix12): return "Automix";
                case (EffectsRackType.SimpleShortDelay): return "Short";
                case (EffectsRackType.SimpleLongDelay): return "Long";
                case (EffectsRackType.AmbisonicsEncoder): return "Encoder";
                case (EffectsRackType.AmbisonicsDecoder): return "Decoder";
                case (EffectsRackType.AmbisonicsDecoderV2): return "Decoder v2";
                // Unlisted types reuse the full label, so None, LeVerb and ClassicPhaser read the
                // same in both methods. For example, ClassicFlanger gives "Classic" here while
                // ClassicPhaser gives "Classic Phaser".
                default: return FullDisplayName(effectsRackType);
            }
        }
    }
}

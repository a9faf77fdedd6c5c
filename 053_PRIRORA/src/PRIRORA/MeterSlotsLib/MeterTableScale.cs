/*
 * Converts between dB levels and meter fill fractions using per-display-type label tables, and
 * scales the ballistic attack or release step by the current level. Labels picks the label table
 * for a MeterDisplayType. GetMeterFill places a level between labels that sit at equal spacing on
 * the meter, and GetDb reverses that, so each pair of neighbouring labels covers an equal share of
 * the fill. GetScaledDeltaDb takes the base delta from MeterSettings and multiplies it by a factor
 * from a separate pair of boundary and step tables. The string helpers join these tables with '|'
 * for the editor.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Analog meter tables live here.
    /// </summary>
    public static class MeterTableScale
    {
        #region Data tables

        /// <summary>
        /// Each label array must be sorted ascending because the lookups use Array.BinarySearch;
        /// labels are spread evenly along the meter, so with these 8 entries each gap covers one
        /// seventh of the fill.
        /// </summary>
        private static readonly double[] StandardTableLabels = {
            -42, -36, -24, -18, -12, -6, -3, 0
        };

        /// <summary>
        /// Boundary and step arrays are read in pairs and must have equal length: the step at index
        /// i applies from boundary i up to boundary i+1, and the last one applies above the last
        /// boundary.
        /// </summary>
        private static readonly double[] SsTableLabels = {-42d, -36.0d, -24.0d, -6.0d};
        private static readonly double[] SsTableValues = {0.50d, 1.0d, 0.5d, 0.25d};

        private static readonly double[] SignalLargeTableLabels = {
            -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0
        };

        private static readonly double[] LsTableLabels = {
            -42, -24, -20, -18, -3
        };

        private static readonly double[] LsTableValues = {
            1.00, 2.0 / 3, 1.0 / 3, 1.0 / 2, 1.0 / 6
        };

        private static readonly double[] SmTableLabels = {
            -42, -36, -24, -18, -12, -6, -3, 0, 3, 6
        };

        /// <summary>
        /// Same contents as the SignalSmall pair, but used for SignalOverloadable.
        /// </summary>
        private static readonly double[] CsTableLabels = {-42d, -36.0d, -24.0d, -6.0d};
        private static readonly double[] CsTableValues = {0.50d, 1.0d, 0.5d, 0.25d};

        private static readonly double[] ClTableLabels = {
            -24, -18, -12, -6, -3, 0
        };

        private static readonly double[] CmTableLabels = {
            -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0
        };

        private static readonly double[] BdTableLabels = {
            0, 3, 6, 12, 18, 24
        };

        private static readonly double[] SplTableLabels = {
            20, 40, 60, 80, 100, 120, 140
        };

        private static readonly double[] SplfsTableLabels = {
            -120, -100, -80, -60, -40, -20, 0
        };

        private static readonly double[] AgTableLabels = {
            -42, -36, -24, -18, -12, -6, -3, 0
        };

        private static readonly double[] PscTableLabels = {
            -60, -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0
        };

        private static readonly double[] BroadcastSignalTableLabels = {
            -60, -42, -24, -20, -18, -3
        };

        private static readonly double[] BroadcastSignalTableValues = {
            1.0, 1.0 / 3, 2.0 / 9, 1.0 / 9, 1.0 / 6, 1.0 / 18
        };

        private static readonly double[] ProgressBarTableLabels = {
            -60, -50, -40, -30, -18, -12, -6, -3, 0
        };

        private static readonly double[] CsTableLabelsSmallRange = {
            -60, -30, -18, -6
        };

        private static readonly double[] CsTableValuesSmallRange = {
            0.8333333333333334, 1.0, 0.5, 0.25
        };

        private static readonly double[] PathAutomixMeterTableLabels = {
            -60, -50, -40, -30, -18, -12, -6, -3, 0
        };

        private static readonly double[] PathAutomixMeterTableLabelsSmallRange = {
            -18, -12, -6, -3, 0
        };

        private static readonly double[] LoudnessMeterTableLabels = {
            -24, -18, -15, -12, -9, -6, -4.5, -3, -1.5, 0
        };

        private static readonly double[] LoudnessMeterTableLabelsV2 = {
            -45, -42, -39, -36, -32, -28, -23, -18, -15, -12, -9, -6, -3, 0, 3, 6, 9
        };

        private static readonly double[] LoudnessMeterTableLabelsV3 =
        {
            -38, -36, -34, -32, -30, -28, -25.5, -23, -20.5, -18, -16.5, -15, -13.5, -12,
            -10.5, -9, -7.5, -6, -4.5, -3, -1.5, 0, 1.5, 3, 4.5, 6, 7.5, 9, 10.5, 12,
            13.5, 15, 16.5, 18
        };

        private static readonly double[] TruePeakScaleTableLabels = {
            -60, -50, -40, -38, -36, -32, -28, -24.5, -21, -18, -15, -12, -9, -6, -3, 0, 3
        };

        private static readonly double[] TpTableLabels = {
            -60, -40, -36, -28, -21
        };

        private static readonly double[] TpTableValues = {
            1, 0.2, 0.4, 0.35, 0.3
        };

        private static readonly double[] BbcPpmTableLabels = {
            -44.702701, -30, -26, -22, -18, -14, -10, -6, 5.027026
        };

        private static readonly double[] BusCompTableLabels = {
            // Make sure to add in a table to Labels() as well.
            -24, // the minimum value
            -20, -16, -12, -8, -4,
            0, // this is 0dB to 8dB
        };

        private static readonly double[] FsgrTableLabels = {
            // Make sure to add in a table to Labels() as well.
            -32, // the minimum value
            -18, // 14dB
            -12, // 6dB
            -8, // 4dB
            -4, // 4dB
            -2, // 2dB
            0 // 2dB
        };

        #endregion

        #region Values interpolation

        /// <summary>
        /// Scales the attack or release delta according to the signal level and the meter type.
        /// </summary>
        /// <param name="inAttackPhase">Attack or release?</param>
        /// <param name="curDb">Signal level</param>
        /// <param name="meterType">Which meter calculation table to use</param>
        /// <param name="attackDeltaDb">Optional attack delta override</param>
        /// <param name="releaseDeltaDb">Optional release delta override</param>
        public static double GetScaledDeltaDb(bool inAttackPhase, double curDb, MeterDisplayType meterType,
            double? attackDeltaDb = null, double? releaseDeltaDb = null)
        {
            double[] boundaries;
            double[] steps;
            // Explicit overrides beat the MeterSettings deltas; with the initial settings
            // RateToDelta gives an attack delta of 20000/10 = 2000 and a release delta of
            // -20000/500 = -40.
            var baseDelta = inAttackPhase
                ? attackDeltaDb ?? MeterSettings.Instance.AttackDelta
                : releaseDeltaDb ?? MeterSettings.Instance.ReleaseDelta;
            // Only these seven types have delta tables, and the same seven cases appear in
            // ChangePointsAsString and DeltaScalesAsString, so a new pair of tables needs a case
            // in all three.
            switch (meterType)
            {
                case MeterDisplayType.SignalSmall:
                    boundaries = SsTableLabels;
                    steps = SsTableValues;
                    break;
                case MeterDisplayType.SignalLarge:
                    boundaries = LsTableLabels;
                    steps = LsTableValues;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    boundaries = CsTableLabels;
                    steps = CsTableValues;
                    break;
                // Overview ignores both the overrides and the live settings, and uses the deltas
                // computed once from the initial rates.
                case MeterDisplayType.SignalOverview:
                    boundaries = SsTableLabels;
                    steps = SsTableValues;
                    // these sizes work well in the Fader Tile meter in overview, not just the live meter
                    baseDelta = inAttackPhase ? MeterSettings.OverviewAttackDelta : MeterSettings.OverviewReleaseDelta;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    boundaries = BroadcastSignalTableLabels;
                    steps = BroadcastSignalTableValues;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    boundaries = CsTableLabelsSmallRange;
                    steps = CsTableValuesSmallRange;
                    break;
                case MeterDisplayType.TruePeak:
                    boundaries = TpTableLabels;
                    steps = TpTableValues;
                    break;
                // A type with no delta table gets the base delta unscaled.
                default:
                    // return base delta
                    return baseDelta;
            }

            // A level below the first boundary keeps this factor of 1.0.
            var foundScaling = 1.0; // index = 0
            // BinarySearch returns the index on an exact match, and otherwise the bitwise
            // complement of the first larger element's index. For SignalSmall at -30 dB the first
            // larger boundary is -24 at index 2, so the result is ~2; complementing and stepping
            // back gives 1, factor 1.0. At 0 dB the complement points past the end (4), stepping
            // back gives 3, factor 0.25.
            var index = Array.BinarySearch(boundaries, curDb);
            if (index < 0)
            {
                // -1 is the complement of 0, meaning curDb is below every boundary.
                if (index != -1)
                {
                    // index of the next largest element is ~index
                    index = ~index;
                    index--;
                    foundScaling = steps[index];
                }
            }
            else
            {
                foundScaling = steps[index];
            }

            // With the initial attack delta of 2000 on SignalSmall, -30 dB gives 2000 and 0 dB
            // gives 500.
            return baseDelta * foundScaling;
        }

        /// <summary>
        /// Given a level in dB and type of meter, work out how much a meter should
        /// be filled.
        /// </summary>
        /// <returns>value between 0 and 1</returns>
        public static double GetMeterFill(double dbLevel, MeterDisplayType meterType)
        {
            int index;

            var db = Labels(meterType);

            // Inversion.
            if (meterType == MeterDisplayType.BiDirectional)
            {
                // Negative levels are mirrored, so -6 fills the same as +6 on the 0..24 table.
                if (dbLevel < 0.0)
                {
                    dbLevel = -1.0*dbLevel;
                }
            }

            double fp;

            var maxIndex = db.Length - 1;

            // An exact label match lands on index/maxIndex; otherwise the complement from
            // BinarySearch locates the gap the level falls in.
            index = Array.BinarySearch(db, dbLevel);
            if (index < 0)
            {
                // Below the lowest label the fill is 0, which the inversion at the end turns into
                // 1 for gain-reduction types.
                if (index == -1)
                {
                    // The value is less than the lowest value in the table.
                    fp = 0.0;
                }
                else
                {
                    // index of the next largest element is ~index
                    index = ~index;
                    // After stepping back, index is the label just below the level; if that is the
                    // last label the level is above the scale and the fill is capped.
                    index--;

                    if (index == maxIndex)
                    {
                        fp = 1.0;
                    }
                    else
                    {
                        var low = db[index];
                        var high = db[index + 1];
                        // The fill is the index of the lower label plus the fraction of the way to
                        // the next label, divided by the gap count. For SignalSmall at -30 dB:
                        // index 1 (-36), high -24, so (1 + 6/12)/7 = 1.5/7 ≈ 0.214.
                        fp = (index + (dbLevel - low)/(high - low))/maxIndex;
                    }
                }
            }
            else
            {
                // For SignalSmall, -6 sits at index 5, giving 5/7 ≈ 0.714.
                fp = (1.0*index)/(1.0*maxIndex);
            }
            
            // Gain-reduction types run from the other end, so the fraction is flipped after the
            // lookup, clamped values included.
            if(IsInverted(meterType)) return 1.0-fp;
            else return fp;
        }

        /// <summary>
        /// Whether the meter fills from the opposite end of its scale, as gain reduction meters do.
        /// </summary>
        /// <param name="meterType"></param>
        public static bool IsInverted(this MeterDisplayType meterType)
        {
            // This list decides which types GetMeterFill flips; an inverted display type must be
            // added here as well as to Labels.
            return meterType == MeterDisplayType.CompressorLarge
                   || meterType == MeterDisplayType.CompressorSmall
                   || meterType == MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution
                   || meterType == MeterDisplayType.BusComp
                   || meterType == MeterDisplayType.GenericGainReductionNeedle
                ;
        }
        
        /// <summary>
        /// Given a meter value between zero and one, calculate what level in dB this is actually 
        /// representing.
        /// This is the inverse operation to GetMeterFill.
        /// </summary>
        /// <returns>an amplitude in dB</returns>
        public static double GetDb(double signalLevelProp, MeterDisplayType meterType)
        {
            var db = Labels(meterType);

            // smallestIndex is the label count; the fill is scaled onto 0..count-1 label steps,
            // and the input must lie in 0..1 for the floor to land on a table index.
            var smallestIndex = db.Length;
            // dial sizes will typically be between 7 and 10, so
            // we need to find out how far betwixt
            // linear scale 0.0 ... NumberOfSteps-1
            var lowPoint = Math.Floor(signalLevelProp * (smallestIndex - 1));

            // A full fill of 1.0 lands exactly on the last label and returns it, so b below is
            // never read past the end.
            if (lowPoint == smallestIndex - 1)
            {
                return db[(int) lowPoint];
            }

            // we're in one of the steps, so need to scale nicely
            // it's more complicated than other way round because the jumps
            // are not equal (in amplitude) all the way up.
            var a = db[(int) lowPoint];
            // Linear interpolation inside one gap: for SignalSmall, 1.5/7 × 7 = 1.5 gives lowPoint
            // 1, a = -36, b = -24, and -36 + 12 × 0.5 = -30, which undoes the GetMeterFill
            // example.
            var b = db[(int) lowPoint + 1];
            return (a + (b - a)*(signalLevelProp*(smallestIndex - 1) - lowPoint));
        }

        /// <summary>
        /// Several types share one array, e.g. SignalSmall and SignalOverview both use the standard
        /// table.
        /// </summary>
        public static double[] Labels(MeterDisplayType meterDisplayType)
        {
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    return StandardTableLabels;

                case MeterDisplayType.SignalLarge:
                    return SignalLargeTableLabels;

                case MeterDisplayType.SignalOverview:
                    return StandardTableLabels;

                case MeterDisplayType.CompressorLarge:
                    return CmTableLabels;

                case MeterDisplayType.CompressorSmall:
                    return ClTableLabels;

                case MeterDisplayType.SignalOverloadable:
                    return SmTableLabels;

                case MeterDisplayType.BiDirectional:
                    return BdTableLabels;

                case MeterDisplayType.Spl:
                    return SplTableLabels;

                case MeterDisplayType.SplFs:
                    return SplfsTableLabels;

                case MeterDisplayType.AutoGain:
                    return AgTableLabels;

                case MeterDisplayType.PhaseScopeSignal:
                    return PscTableLabels;

                case MeterDisplayType.BroadcastSignal:
                    return ProgressBarTableLabels;

                case MeterDisplayType.BlitsProgressBar:
                    return PathAutomixMeterTableLabels;

                case MeterDisplayType.PathAutoMix:
                    return PathAutomixMeterTableLabelsSmallRange;

                case MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution:
                    return LoudnessMeterTableLabels;

                case MeterDisplayType.LoudnessPlus9:
                    return LoudnessMeterTableLabelsV2;

                case MeterDisplayType.LoudnessPlus18:
                    return LoudnessMeterTableLabelsV3;

                case MeterDisplayType.TruePeak:
                    return TruePeakScaleTableLabels;
                
                case MeterDisplayType.BbcPpm:
                    return BbcPpmTableLabels;

                case MeterDisplayType.BusComp:
                    return BusCompTableLabels;

                case MeterDisplayType.GenericGainReductionNeedle:
                    return FsgrTableLabels;
            }

            // Any type without a case gets null.
            return null;
        }

        #endregion

        #region Editor helper methods

        /// <summary>
        /// The first and last labels bound the scale, and MeterScaleLaw.UseMe compares travel
        /// limits against them.
        /// </summary>
        public static double MinScaleVal(MeterDisplayType meterDisplayType)
        {
            var table = Labels(meterDisplayType);
            return table[0];
        }

        public static double MaxScaleVal(MeterDisplayType meterDisplayType)
        {
            var table = Labels(meterDisplayType);
            return table[table.Length - 1];
        }

        /// <summary>
        /// Lists each scale label with its meter fill, separated by '|'.
        /// </summary>
        /// <param name="meterDisplayType"></param>
        public static string ScaleValuesAndLevelsAsString(MeterDisplayType meterDisplayType)
        {
            // Each entry pairs a label with its fill, so SignalSmall starts "-42:0|-36:0.1428…",
            // formatted with the current culture.
            string result = "";
            var meterTable = Labels(meterDisplayType);
            for (int level = 0; level < meterTable.Length; level++)
            {
                result += meterTable[level] + ":" + GetMeterFill(meterTable[level], meterDisplayType);
                if (level < meterTable.Length - 1)
                {
                    result += "|";
                }
            }

            return result;
        }

        public static string ChangePointsAsString(MeterDisplayType meterDisplayType)
        {
            string result = "";
            // Place the change points in one string.
            double[] newChangePoints;
            // Picks the same boundaries as GetScaledDeltaDb, but a type without a delta table
            // falls back to the SignalSmall boundaries here.
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    newChangePoints = SsTableLabels;
                    break;
                case MeterDisplayType.SignalLarge:
                    newChangePoints = LsTableLabels;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    newChangePoints = CsTableLabels;
                    break;
                case MeterDisplayType.SignalOverview:
                    newChangePoints = SsTableLabels;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    newChangePoints = BroadcastSignalTableLabels;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    newChangePoints = CsTableLabelsSmallRange;
                    break;
                case MeterDisplayType.TruePeak:
                    newChangePoints = TpTableLabels;
                    break;
                default:
                    newChangePoints = SsTableLabels;
                    break;
            }
            // A separator goes between entries only, so SignalSmall yields "-42|-36|-24|-6".
            for (int i = 0; i < newChangePoints.Length; i++)
            {
                result += newChangePoints[i];
                if (i < newChangePoints.Length - 1)
                {
                    result += "|";
                }
            }

            return result;
        }

        public static string DeltaScalesAsString(MeterDisplayType meterDisplayType)
        {
            string result = "";
            // Place the delta scales in one string.
            double[] newDeltaScales;
            // Same choice and same SignalSmall fallback as ChangePointsAsString, so the two
            // strings line up entry for entry.
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    newDeltaScales = SsTableValues;
                    break;
                case MeterDisplayType.SignalLarge:
                    newDeltaScales = LsTableValues;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    newDeltaScales = CsTableValues;
                    break;
                case MeterDisplayType.SignalOverview:
                    newDeltaScales = SsTableValues;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    newDeltaScales = BroadcastSignalTableValues;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    newDeltaScales = CsTableValuesSmallRange;
                    break;
                case MeterDisplayType.TruePeak:
                    newDeltaScales = TpTableValues;
                    break;
                default:
                    newDeltaScales = SsTableValues;
                    break;
            }
            // SignalSmall yields "0.5|1|0.5|0.25" in the current culture's number format.
            for (int i = 0; i < newDeltaScales.Length; i++)
            {
                result += newDeltaScales[i];
                if (i < newDeltaScales.Length - 1)
                {
                    result += "|";
                }
            }

            return result;
        }

        #endregion
    }
}

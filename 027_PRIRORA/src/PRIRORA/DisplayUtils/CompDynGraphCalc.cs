/*
 * Computes a compressor's static transfer curve, output level against input level in dB, for
 * plotting, on top of DynGraphCalc, which supplies threshold, knee, plot input levels and the data
 * lock. SetValues stores ratio and makeup gain under that lock, then passes a change flag,
 * threshold and knee to the base SetValues. CalculatePlotData evaluates CalculateOutputLevel at
 * every plot input level and hands the array to SetNewPlotValues. CalculateOutputValueDb runs the
 * same formula for a single plot position.
 */
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils
{
    public class CompDynGraphCalc : DynGraphCalc
    {
        private double ratio;
        private double makeupGain;

        public CompDynGraphCalc(int numPoints, double plotRange) : base(plotRange)
        {
            this.ratio       = 1;
            this.makeupGain = 0;

            this.SetNumPoints(numPoints);
        }

        /// <summary>
        /// Index of the last plot point. It is the same value as RatioPosition, exposed as an int.
        /// </summary>
        public int RatioPoint => this.NumPoints - 1;

        public double RatioPosition => this.NumPoints - 1;

        public void SetValues(double? ratio = null, double? makeupGain = null, double? threshold = null, double? knee = null)
        {
            var changed = false;
            lock (this.DataLock)
            {
                if (ratio.HasValue)
                {
                    // Changes are OR-ed together, so re-sending the current ratio does not count
                    // as a change.
                    changed |= ratio.Value != this.ratio;
                    this.ratio = ratio.Value;
                }

                if (makeupGain.HasValue)
                {
                    changed |= makeupGain.Value != this.makeupGain;
                    this.makeupGain = makeupGain.Value;
                }
            }

            base.SetValues(changed, threshold, knee);
        }

        protected override void CalculatePlotData()
        {
            // Only the live and broadcast DSP modes have a curve. Any other mode trips the assert
            // and leaves the previous plot values in place.
            if ( Options.Options.UsesLiveDsp || Options.Options.UsesBroadcastDsp)
            {
                lock (this.DataLock)
                {
                    // An infinite ratio gives 0, so the curve goes flat above the knee. Example:
                    // ratio 4 gives 0.25.
                    var inverseRatio = double.IsInfinity(this.ratio) ? 0 : 1 / this.ratio;
                    // Scales the quadratic soft-knee segment so it meets the straight line at the
                    // top of the knee. Example: ratio 4 and knee 10 give (0.25 - 1) / 20 =
                    // -0.0375. A knee of 0 gives a hard corner.
                    var kneeFactor = this.Knee > 0 ? (inverseRatio - 1) / (2 * this.Knee) : 0;
                    var kneeOffset = this.Knee / 2 - this.Threshold;

                    var values = new double[this.NumPoints];
                    for (var i = 0; i < this.NumPoints; ++i)
                    {
                        values[i] = this.CalculateOutputLevel(this.PlotInputLevels[i], inverseRatio, kneeFactor, kneeOffset);
                    }

                    this.SetNewPlotValues(values);
                }
            }
            else
            {
                PriroraAssert.Assert(false, "Unknown DSP");
            }
        }

        private double CalculateOutputLevel(double inputLevel, double inverseRatio, double kneeFactor, double kneeOffset)
        {
            // Three regions: no gain change below the knee, a quadratic inside it, and the ratio
            // slope above it. With threshold -20, knee 10 and ratio 4: input -30 gives 0; input
            // -20 gives -0.0375 * 5² = -0.94; input -10 gives -0.75 * 10 = -7.5. At -15 both
            // formulas give -3.75, so the curve is continuous.
            var gainChange = inputLevel <= this.Threshold - this.Knee / 2
                                     ? 0
                                     : inputLevel < this.Threshold + this.Knee / 2
                                         ? kneeFactor * (inputLevel + kneeOffset) * (inputLevel + kneeOffset)
                                         : (inverseRatio - 1) * (inputLevel - this.Threshold);

            return RangeLimitHelper.RangeLimit(inputLevel + gainChange + this.makeupGain, double.NegativeInfinity, double.PositiveInfinity);
        }

        public override double CalculateOutputValueDb(double inputPosition)
        {
            // Rebuilds the constants that CalculatePlotData uses, so that a single point matches
            // the plotted curve. GetInputLevel maps the plot position to an input level in dB.
            var inverseRatio = double.IsInfinity(this.ratio) ? 0 : 1 / this.ratio;
            var kneeFactor = this.Knee > 0 ? (inverseRatio - 1) / (2 * this.Knee) : 0;
            var kneeOffset = this.Knee / 2 - this.Threshold;

            return this.CalculateOutputLevel(this.GetInputLevel(inputPosition), inverseRatio, kneeFactor, kneeOffset);
        }
    }
}

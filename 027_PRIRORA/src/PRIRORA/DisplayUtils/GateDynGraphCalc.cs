using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Extends DynGraphCalc to include gate-specific range, invert, and gain controls.
	/// </summary>
	public class GateDynGraphCalc : DynGraphCalc
	{
		// -- Constructors --
		public GateDynGraphCalc(int numPoints, double plotRange) : base(plotRange)
		{
			// Range of 0 dB and slope of 2 until SetValues supplies real values; slope 2 doubles
			// the attenuation per dB below threshold.
			_range = 0;
			_slope = 2;
			RangePosition = 0;

			// Sizes the plot arrays from the base class before any curve is calculated.
			SetNumPoints(numPoints);
		}

		// -- Private Variables --
		private double _range;
		private double _slope;
		private bool _invert;

		private double _rangePosition; // Used to track the range line for plotting points

		// -- Public Properties --
		public double RangePosition
		{
			get => _rangePosition;
			private set => _rangePosition = value;
		}

		public int RangePoint
		{
			get => RoundAndLimit(RangePosition);
		}

		// -- Public Functions --
		public void SetValues(double? range = null, double? slope = null, double? threshold = null, double? knee = null, bool? invert = null)
		{
			bool updated = false;

			lock (DataLock)
			{
				if (range.HasValue)
				{
					// Changes are compared before assigning so the base only recalculates when
					// something actually moved.
					updated |= (range.Value != _range);
					_range = range.Value;
				}
				if (slope.HasValue)
				{
					updated |= (slope.Value != _slope);
					_slope = slope.Value;
				}
				if (invert.HasValue)
				{
					updated |= (invert.Value != _invert);
					_invert = invert.Value;
				}
			}

			// Threshold and knee go to the base together with the gate's own change flag, so one
			// call can trigger a single recalculation.
			base.SetValues(updated, threshold: threshold, knee: knee);
		}

		// -- Protected Functions --
		protected override void CalculatePlotData()
		{
			lock (DataLock)
			{
				FormatLine();

				// Cache these values used in calculating each gain point
				CalculateB(out double eqA, out double eqB, out double eqC);

				// Pre-calculate all values required for the plot
				double[] temp = new double[NumPoints];
				for (int i = 0; i < NumPoints; i++)
				{
					temp[i] = FinalCalculation(PlotInputLevels[i], eqA, eqB, eqC);
				}

				// Apply to object
				SetNewPlotValues(temp);
			}
		}

		// -- Private Functions --
		private void FormatLine()
		{
			double num = (_slope - 1);
			// A slope of 1 never reaches the range, so a very large distance pushes the range line
			// off the plot.
			double totalRangedB = num != 0 ? -_range / num : 1000000;
			// Example: range -40 dB, slope 2 gives 40 dB below threshold; at 0.5 dB per point that
			// is 80 points.
			double uncapped = (totalRangedB / DbPerPoint);

			// Keeps the range line at least one point away from the threshold line.
			double rangePosition = RangeLimitHelper.RangeLimit(uncapped, 1, double.MaxValue); // Force to be at least 1

			// Expanders are above the threshold if inverted
			RangePosition = _invert ? ThresholdPosition + rangePosition : ThresholdPosition - rangePosition;
		}

		public override double CalculateOutputValueDb(double inputPosition)
		{
			CalculateB(out double eqA, out double eqB, out double eqC);
			return FinalCalculation(GetInputLevel(inputPosition), eqA, eqB, eqC);
		}

		// Cache these values used in for each gain point
		private void CalculateB(out double eqA, out double eqB, out double eqC)
		{
			// Quadratic coefficients for the soft knee, so the curve joins the straight sections
			// at both knee edges.
			eqA = (1 - _slope) / (2 * Knee);
			eqB = ((_slope - 1) * (2 * Threshold + Knee) / Knee);
			eqC = Threshold + Knee / 2;
		}

		private double FinalCalculation(double input, double eqA, double eqB, double eqC)
		{
			// If inverting, the gate response is reflected over the threshold
			double db = _invert ? (2 * Threshold - input) : input;

			double num = 0;

			// Below the knee, gain falls linearly; with slope 2, an input 10 dB under threshold
			// gets -10 dB.
			if (db <= Threshold - (Knee / 2))
			{
				num = (Threshold - db) * (1 - _slope);
			}
			else if (db < Threshold + (Knee / 2))
			{
				num = eqA * ((db + eqC) * (db + eqC)) + eqB * db;
			}
			else // Above the knee, gate does nothing
			{
				num = 0;
			}

			// Limit the gain to the range
			if (num < _range)
				num = _range;

			// Calculate output
			return input + num;
		}

	}
}

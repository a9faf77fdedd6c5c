using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// This class is the base class for looking after dynamics curves with threshold and knee settings.
    /// The set of points that are used to plot the graph are in the <see cref="PlotValues"/> array. These correspond
    /// to the input levels in the <see cref="PlotInputLevels"/> array.
    /// </summary>
    /// <remarks>The calculations required to plot the graph are handled by derived classes.</remarks>
    public abstract class DynGraphCalc
    {
        /// <summary>
        /// This defines the user's selected Threshold setting, which is used to calculate the threshold point on the
        /// <see cref="DynGraphCalc"/> graph.
        /// </summary>
        protected double Threshold { get; set; }

        /// <summary>
        /// This defines the user's selected Knee setting, which is used to calculate the knee points on the
        /// <see cref="DynGraphCalc"/> graph.
        /// </summary>
        protected double Knee { get; set; }

        /// <summary>
        /// Event that occurs to indicate that the graph should be plotted again.
        /// </summary>
        public event EventHandler GraphChanged;

        /// <summary>
        /// Calculates the set of points that will be plotted. These are stored in the base <see cref="PlotValues"/>
        /// array, each corresponding to a point in the input range. The actual input levels are stored in the
        /// <see cref="PlotInputLevels"/> array. <see cref="PlotInputLevels"/> changes only in response to changes in
        /// the number of points. <see cref="PlotValues"/> is changed in response to that setting or additionally in
        /// response to changes to the threshold or knee settings.
        /// </summary>
        protected abstract void CalculatePlotData();

        /// <summary>
        /// Calculates the output level for an input level, so that the user can get to see that output
        /// levels for particular input levels.
        /// </summary>
        /// <param name="inputPosition">The position on the graph of the input level.</param>
        /// <returns>The output level, in dB, corresponding to the specified input level.</returns>
        public abstract double CalculateOutputValueDb(double inputPosition);

        /// <summary>
        /// Instantiates an instance of <see cref="DynGraphCalc"/>
        /// </summary>
        /// <param name="plotInputRange">The difference, in dB, between the maximum and minimum input values for
        /// the graph.</param>
        protected DynGraphCalc(double plotInputRange)
        {
            // Stored before SetNumPoints is called, because DbPerPoint and the input levels are
            // both derived from this range. For example, a range of 60 makes MinLevelPlotted -60
            // dB.
            PlotInputRange = plotInputRange;

            // Arbitrary default values
            Threshold = 0;
            Knee = 0;
            // The positions stay at zero until SetNumPoints runs Recalculate. Until then the
            // derived point properties all resolve to index 0.
            ThresholdPosition = 0;
            ThresholdKneeStartPos = 0;
            ThresholdKneeEndPos = 0;
        }

        /// <summary>
        /// Gets the number of points on the graph.
        /// </summary>
        public int NumPoints { get; protected set; }

        /// <summary>
        /// Gets the index (position) on the graph of the threshold setting.
        /// </summary>
        public double ThresholdPosition { get; protected set; }

        /// <summary>
        /// Gets the index (position) where the knee region starts. Is negative when lower than zero.
        /// </summary>
        protected double ThresholdKneeStartPos { get; set; }

        /// <summary>
        /// Gets the index (position) where the knee region ends. Is equal to or greater than the number of
        /// points on the graph when higher.
        /// </summary>
        protected double ThresholdKneeEndPos { get; set; }

        /// <summary>
        /// Gets the index where the threshold setting is plotted.
        /// </summary>
        public int ThresholdPoint => RoundAndLimit(ThresholdPosition);

        /// <summary>
        /// Gets the index where the knee region starts, limited to positions within the graph.
        /// </summary>
        public int ThresholdKneeStartPoint => RoundAndLimit(ThresholdKneeStartPos);

        /// <summary>
        /// Gets the index where the knee region ends, limited to positions within the graph.
        /// </summary>
        public int ThresholdKneeEndPoint => RoundAndLimit(ThresholdKneeEndPos);

        /// <summary>
        /// Gets the difference, in dB, between the maximum and minimum input values for the graph
        /// </summary>
        public double PlotInputRange { get; protected set; }

        /// <summary>
        /// Gets the minimum level, in dB, plotted on the X axis of the graph.
        /// </summary>
        public double MinLevelPlotted => -PlotInputRange;

        /// <summary>
        /// The difference, in dB, between each point to plot across the range of the graph's X axis.
        /// </summary>
        protected double DbPerPoint { get; private set; }

        /// <summary>
        /// The series of points to plot on the graph, each corresponding to a unique value in the
        /// <see cref="PlotInputLevels"/> array.
        /// </summary>
        protected IReadOnlyList<double> PlotValues { get; private set; }

        /// <summary>
        /// The series of points on the X axis of the graph to plot.
        /// </summary>
        protected IReadOnlyList<double> PlotInputLevels { get; private set; }

        /// <summary>
        /// The object to lock for access to this object's values.
        /// </summary>
        protected object DataLock { get; } = new object();

        /// <summary>
        /// Sets the number of points in the graph
        /// </summary>
        /// <param name="numPoints"> The number of points to set the graph to. Must be greater than zero. </param>
        public void SetNumPoints(int numPoints)
        {
            lock (DataLock)
            {
                NumPoints = numPoints;
                // The first point sits at MinLevelPlotted and the last at 0 dB, so there are
                // numPoints - 1 gaps. For example, a range of 60 over 61 points gives 1 dB per
                // point. A numPoints of 1 divides by zero and gives infinity.
                DbPerPoint = PlotInputRange / (numPoints - 1);
                // The array is replaced rather than resized, so readers holding the previous list
                // keep a consistent snapshot of the old length.
                PlotValues = Array.AsReadOnly(new double[NumPoints]);
                // Has to follow the DbPerPoint assignment, because each input level is computed
                // from it.
                PlotInputLevels = CreatePlotInputLevels();
            }
            // Runs outside the lock, so GraphChanged handlers are not invoked while DataLock is
            // held.
            Recalculate();
        }

        /// <summary>
        /// Sets values relating to the graph structure and recalculates the plot points
        /// </summary>
        /// <param name="forceReplot">
        /// When true the plot points are recalculated, otherwise only when the threshold and knee are changed.
        /// </param>
        /// <param name="threshold">
        /// The new threshold setting to use in calculations, in dB.
        /// </param>
        /// <param name="knee">
        /// The new knee setting to use in calculations, in dB.
        /// </param>
        protected void SetValues(bool forceReplot, double? threshold = null, double? knee = null)
        {
            // forceReplot seeds the flag, so a replot happens even when neither value differs.
            var dataChanged = forceReplot;
            lock (DataLock)
            {
                if (threshold != null)
                {
                    // A null argument leaves the current setting alone. Only a value that actually
                    // differs marks the data as changed.
                    dataChanged = dataChanged || threshold != Threshold;
                    Threshold = (double) threshold;
                }

                if (knee != null)
                {
                    dataChanged = dataChanged || knee != Knee;
                    Knee = (double) knee;
                }
            }

            // Recalculate is called after the lock is released, so derived classes can take
            // DataLock inside CalculatePlotData without nesting it here.
            if (dataChanged)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Sets the <see cref="PlotValues"/> array.
        /// </summary>
        /// <param name="newValues">
        /// The series of points to use for plotting. Must conform to the required length.
        /// </param>
        protected void SetNewPlotValues(double[] newValues)
        {
            // The caller must pass an array of NumPoints length. Its length is not checked here,
            // and the array is wrapped rather than copied.
            lock (DataLock)
            {
                PlotValues = Array.AsReadOnly(newValues);
            }
        }

        /// <summary>
        /// Recalculates plot points.
        /// </summary>
        private void Recalculate()
        {
            // Converts the threshold in dB to a fractional index. For example, a threshold of -20
            // with a range of 60 at 1 dB per point gives position 40.
            ThresholdPosition = (Threshold - MinLevelPlotted) / DbPerPoint;
            // The knee is centred on the threshold, half below and half above. With the example
            // above, a 10 dB knee starts at 35 and ends at 45. These positions can fall outside
            // the graph, and only the *Point properties clamp them.
            ThresholdKneeStartPos = ThresholdPosition - Knee / (2 * DbPerPoint);
            ThresholdKneeEndPos = ThresholdPosition + Knee / (2 * DbPerPoint);

            // The positions above must be updated first, because derived classes read them while
            // filling PlotValues.
            CalculatePlotData();
            // Raised only after the plot data is complete, so handlers read values that match the
            // current settings.
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the level, in dB, for an index position in the PlotInputLevels series.
        /// </summary>
        /// <param name="inputPosition">The index position in the PlotInputLevels series.</param>
        /// <returns>The level, in dB.</returns>
        protected double GetInputLevel(double inputPosition)
        {
            // The inverse of the ThresholdPosition mapping. Fractional positions are accepted, so
            // CalculateOutputValueDb can resolve points between samples.
            return MinLevelPlotted + inputPosition * DbPerPoint;
        }

        /// <summary>
        /// Sets up the PlotInputLevels series and returns it.
        /// </summary>
        /// <returns>The new PlotInputLevels series.</returns>
        private IReadOnlyList<double> CreatePlotInputLevels()
        {
            double[] newPlotInputLevels = new double[NumPoints];
            for (int i = 0; i < NumPoints; i++)
            {
                newPlotInputLevels[i] = GetInputLevel(i);
            }
            return Array.AsReadOnly(newPlotInputLevels);
        }

        /// <summary>
        /// Calculates an integer point in the specified range, given the current number of points in the
        /// graph, based upon the supplied double precision number.
        /// </summary>
        /// <param name="xPos">The number to calculate the value of the integer point from.</param>
        /// <returns>The calculated point.</returns>
        protected int RoundAndLimit(double xPos)
        {
            // Floor then clamp to the range [0, NumPoints - 1]. For example, a position of -3.2
            // maps to 0 and 40.9 maps to 40.
            return (Convert.ToInt32(Math.Floor(xPos))).RangeLimit(0, NumPoints - 1);
        }

        /// <summary>
        /// Gets the <see cref="PlotValues"/> series as a copy of its array.
        /// </summary>
        /// <returns>The PlotValues series.</returns>
        public double[] GetPlotValueArray()
        {
            double[] plotValue;
            lock (DataLock)
            {
                plotValue = new double[PlotValues.Count];
                // Copied under the lock so the caller gets a snapshot that a concurrent
                // SetNumPoints or SetNewPlotValues cannot tear.
                PlotValues.ToArray().CopyTo(plotValue, 0);
            }
            return plotValue;
        }
    }
}

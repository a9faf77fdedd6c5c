using System;
using System.Linq;
using System.Diagnostics;
using PRIRORA.Severity;
using static PRIRORA.NetworkTypes.EQGraphValueEventArgs;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Calculates the values for an EQ graph
    /// </summary>
    public class EQGraphCalc
    {
        internal static readonly SeverityTraceSource EQGraphCalcTrace = new SeverityTraceSource("EQGraphCalc");

        private readonly object _dataLock = new object();

        /// <summary>
        /// Minimum graph frequency
        /// </summary>
        private double _minFreq;

        /// <summary>
        /// Maximum graph frequency
        /// </summary>
        private double _maxFreq;

        /// <summary>
        /// Number of points to use when calculating the graph
        /// </summary>
        private int _numPoints;

        /// <summary>
        /// Max limits on the plotted phase, if <see cref="_plotPhase"/> is true
        /// </summary>
        private double _maxPlottedPhaseDegrees;

        /// <summary>
        /// Number of active biquads in the EQ plot
        /// </summary>
        private int _numBiquads;

        private EQGraphValueEventArgs _eqGraphValues;

        /// <summary>
        /// Whether or not to calculate the gain values of the plot
        /// </summary>
        private bool _plotGain;

        /// <summary>
        /// Whether or not to calculate the phase values of the plot
        /// </summary>
        private bool _plotPhase;

        // Individual biquad values to plot - cached
        private double[,] _carriers;
        private double[,] _vectors;

        // The output of the ganged values - calculated when notified, and cached for access times.
        private double[] _plotGains;
        private double[] _plotPhases;
        private double[] _inFrequencies;

        /// <summary>
        /// Whether or not to wrap the phase to fit in the range of the plot.
        /// </summary>
        private bool _wrapPhase;

        /// <summary>
        /// Gets the minimum frequency of the graph
        /// </summary>
        public double MinFreq { get => _minFreq; }

        /// <summary>
        /// Gets the maximum frequency of the graph
        /// </summary>
        public double MaxFreq { get => _maxFreq; }

        /// <summary>
        /// Gets the number of points of the graph
        /// </summary>
        public int NumPoints { get => _numPoints; }

        /// <summary>
        /// Gets the maximum limits on the phase to plot
        /// </summary>
        public double MaxPlottedPhaseDegrees { get => _maxPlottedPhaseDegrees; }

        /// <summary>
        /// Private set method for plot arrays and variables
        /// </summary>
        /// <param name="minFreq">New minimum graph frequency to set</param>
        /// <param name="maxFreq">New maximum graph frequency to set</param>
        /// <param name="numPoints">New number of graph points to set</param>
        private void SetPlotValues(double minFreq, double maxFreq, int numPoints)
        {
            lock (_dataLock)
            {
                _minFreq = minFreq;
                _maxFreq = maxFreq;
                _numPoints = numPoints;

                _inFrequencies = new double[_numPoints];
                UpdateFrequencyBuckets();

                _recreateBiquadArrays = true;
                _plotGains = new double[_numPoints];
                _plotPhases = new double[_numPoints];

                if (_eqGraphValues != null)
                {
                    Update(_eqGraphValues);
                }
            }
        }

        /// <summary>
        /// Calculates a position in a plot based on the provided frequency and plot values
        /// </summary>
        /// <param name="freq"> The frequency to calculate the point at </param>
        /// <param name="minFreq"> The minimum displayed frequency of the EQ graph </param>
        /// <param name="maxFreq"> The maximum displayed frequency of the EQ graph </param>
        /// <param name="numPoints"> The number of points that will be displayed on the EQ graph </param>
        public static double GetFrequencyPoint(double freq, double minFreq, double maxFreq, int numPoints)
        {
            double prop = Math.Log(freq / minFreq, maxFreq / minFreq);
            return prop * (numPoints - 1);
        }

        /// <summary>
        /// Calculates a position in a plot based on a provided frequency
        /// </summary>
        /// <param name="frequency"> The Frequency to calculate the point at </param>
        /// <returns></returns>
        public double GetPoint(double frequency)
        {
            return GetFrequencyPoint(frequency, _minFreq, _maxFreq, _numPoints);
        }

        /// <summary>
        /// Creates an EQ Plot
        /// </summary>
        /// <param name="minFreq"> Lowest displayed frequency of the EQ graph </param>
        /// <param name="maxFreq"> Highest displayed frequency of the EQ graph </param>
        /// <param name="numPoints"> Number of displayed points of the EQ graph </param>
        /// <param name="plotGain"> True to plot the gains associated with the EQ, false to not plot </param>
        /// <param name="plotPhase"> True to plot the phases associated with the EQ, false to not plot </param>
        /// <param name="maxPlottedPhaseDegrees"> The maximum limits on the phase to plot </param>
        /// <param name="wrapPhase"> Whether to wrap the phase, so that plotted values do not exceed the bounds of 
        /// the plot. When set, the associated GraphCallback delegate should scale the plot points so that the 
        /// wrapped values plot at the top or bottom of the dB plot area. </param>
        public EQGraphCalc(double minFreq, double maxFreq, int numPoints, bool plotGain = true, bool plotPhase = false,
            double maxPlottedPhaseDegrees = 180, bool wrapPhase = true)
        {
            _plotGain = plotGain;
            _plotPhase = plotPhase;
            _maxPlottedPhaseDegrees = maxPlottedPhaseDegrees;
            _wrapPhase = wrapPhase;
            SetPlotValues(minFreq, maxFreq, numPoints);
        }

        /// <summary>
        /// Update the EQ graph values used in calculations
        /// </summary>
        /// <param name="graphValueEventArgs"> The input parameters for the graph </param>
        public void Update(EQGraphValueEventArgs graphValueEventArgs)
        {
            lock (_dataLock)
            {
                EQGraphValueEventArgs prevValue = _eqGraphValues;
                _eqGraphValues = graphValueEventArgs;

                // The per-biquad arrays are rebuilt on the first update, when the stage count
                // changes, or after the point count changes. In those cases every stage has to be
                // recalculated.
                if (prevValue == null || _numBiquads != _eqGraphValues.Biquads.Count || _recreateBiquadArrays)
                {
                    _numBiquads = _eqGraphValues.Biquads.Count;

                    if (_plotGain)
                    {
                        _carriers = new double[_numBiquads, _numPoints];
                    }

                    if (_plotPhase)
                    {
                        _vectors = new double[_numBiquads, _numPoints];
                    }

                    _recreateBiquadArrays = false;

                    UpdateAll();
                }
                else if (prevValue.SampleRate != _eqGraphValues.SampleRate)
                {
                    UpdateAll();
                }
                else
                {
                    for (int i = 0; i < _eqGraphValues.Biquads.Count; i++)
                    {
                        // Only stages whose parameters differ are recalculated. This relies on the
                        // biquad parameters providing value equality.
                        if (!object.Equals(prevValue.Biquads[i], _eqGraphValues.Biquads[i]))
                        {
                            UpdateSingle(i);
                        }
                    }
                }

                // Always rebuilt from the cached per-stage arrays, even when no stage changed.
                CalculateValues();
            }
        }

        /// <summary>
        /// Decode whether the graph is currently in the circuit - overall
        /// </summary>
        /// <returns>Whether the graph is in the circuit</returns>
        public bool GraphInCircuit()
        {
            bool inCircuit = false;

            if (_eqGraphValues != null)
            {
                inCircuit = _eqGraphValues.InCircuit;
            }

            return inCircuit;
        }

        /// <summary>
        /// Get the calculated values - usually for plotting
        /// </summary>
        /// <param name="plotType">The type of values to get - gains or phases</param>
        /// <returns></returns>
        public double[] GetPlotValueArray(EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            lock (_dataLock)
            {
                switch (plotType)
                {
                    case EQGraphPlotType.db:
                        if (!_plotGain)
                        {
                            EQGraphCalcTrace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ gain, but gains not being calculated");
                        }

                        // A clone is returned so callers cannot alter the cached results. If gain
                        // is disabled, the array is all zeros.
                        return (double[])_plotGains.Clone();
                    case EQGraphPlotType.phase:
                        if (!_plotPhase)
                        {
                            EQGraphCalcTrace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ phase, but phases not being calculated");
                        }

                        return (double[])_plotPhases.Clone();
                    default:
                        EQGraphCalcTrace.TraceEvent(TraceEventType.Error, 0, "Don't know how to plot EQ graph as {0}", plotType);
                        // The length matches the real arrays, so callers can still index it
                        // safely.
                        return new double[NumPoints];

                }
            }
        }

        /// <summary>
        /// Whether the per-biquad arrays must be recreated because the graph's points have changed.
        /// </summary>
        private bool _recreateBiquadArrays;

        /// <summary>
        /// Calculates the values to plot on the graph, stored within the object. These can be retrieved
        /// by the <see cref="GetPlotValueArray"/> method.
        /// </summary>
        private void CalculateValues()
        {
            if (_plotGain)
            {
                for (int i = 0; i < _numPoints; i++)
                {
                    double combined = 1;
                    for (int j = 0; j < _numBiquads; j++)
                    {
                        // Stages are cascaded, so their linear magnitudes multiply. For example,
                        // two stages of 2.0 each give 4.0, which is about 12.04 dB. A combined
                        // magnitude of zero gives -infinity.
                        combined *= _carriers[j, i];
                    }

                    // Combining the gain of each biquad happens by multiplying the values of
                    // each biquad, which is equivalent to taking a logarithm of their product
                    _plotGains[i] = 20 * Math.Log10(combined);
                }
            }

            if (_plotPhase)
            {
                for (int i = 0; i < _numPoints; i++)
                {
                    var sum = 0.0;
                    for (int j = 0; j < _numBiquads; j++)
                    {
                        // The phases of cascaded stages add, in radians, before being converted to
                        // degrees.
                        sum += _vectors[j, i];
                    }

                    _plotPhases[i] = 180 / Math.PI * sum;
                }

                if (_wrapPhase)
                {
                    // Constrain the phase to wrap to fit on the graph.
                    UnwrapArray(_plotPhases, _maxPlottedPhaseDegrees);
                }
            }
        }

        /// <summary>
        /// Recalculates the gain and phase of all biquads, as the graph parameters changed such as minimum and
        /// maximum frequency or size of the array.
        /// </summary>
        private void UpdateAll()
        {
            lock (_dataLock)
            {
                for (int i = 0; i < _eqGraphValues.Biquads.Count; i++)
                {
                    UpdateSingle(i);
                }
            }
        }

        /// <summary>
        /// Recalculates the graph's array of frequencies that it is plotting across its full range.
        /// </summary>
        private void UpdateFrequencyBuckets()
        {
            lock (_dataLock)
            {
                double freqRatio = _maxFreq / _minFreq;
                int numPointsMinus1 = _numPoints - 1;

                for (int i = 0; i < _numPoints; i++)
                {
                    // Log-spaced frequencies. For example, 20 Hz to 20 kHz over 31 points steps by
                    // a factor of 1000^(1/30), about 1.259.
                    _inFrequencies[i] = _minFreq * Math.Pow(freqRatio, (double)i / numPointsMinus1);
                }
            }
        }

        /// <summary>
        /// Calculates the array members for the gain or phase (or both) for a single EQ biquad.
        /// </summary>
        /// <param name="biquadIndex">The index of the single biquad whose values are being recalculated.</param>
        private void UpdateSingle(int biquadIndex)
        {
            lock (_dataLock)
            {
                EQBiquadParams biquad = _eqGraphValues.Biquads[biquadIndex];
                // Converts Hz into radians per sample, so that the Nyquist frequency maps to π.
                double freqToRadsPerSample = 2 * Math.PI / _eqGraphValues.SampleRate;

                for (int i = 0; i < _numPoints; i++)
                {
                    double w = freqToRadsPerSample * _inFrequencies[i];
                    CalculateResponse(w, biquad, out double response, out double vector);

                    if (_carriers != null)
                    {
                        _carriers[biquadIndex, i] = response;
                    }

                    if (_vectors != null)
                    {
                        _vectors[biquadIndex, i] = vector;
                    }
                }

                // A negative frequency means the stage has no peak to refine, so only the sampled
                // curve is kept.
                // A stage outside the plotted range has no peak on the graph to refine either.
                if (biquad.Frequency < 0 || biquad.Frequency < _minFreq || biquad.Frequency > _maxFreq)
                {
                    return;
                }

                int index = Array.BinarySearch(_inFrequencies, biquad.Frequency);
                // fp is the first bucket at or above the stage frequency. When the frequency
                // exceeds every bucket, fp equals _numPoints, and when it is at or below the first
                // bucket, left is -1.
                int fp = (index >= 0) ? index : ~index;

                int left = fp - 1;

                // Get the frequencies just either side of the biquad's frequency
                double leftCalc = freqToRadsPerSample * biquad.Frequency * 0.99999;
                double rightCalc = freqToRadsPerSample * biquad.Frequency * 1.00001;

                CalculateResponse(leftCalc, biquad, out double leftGain, out double leftVector);
                CalculateResponse(rightCalc, biquad, out double rightGain, out double rightVector);

                // Insert a point just either side of the sharp peak, if there is a sharp peak.
                if (_carriers != null)
                {
                    // A neighbouring point is overwritten only where the sampled curve changes
                    // direction, so a monotonic slope is not bent by the refined value.
                    if (IsTurningPoint(_carriers, biquadIndex, left))
                    {
                        _carriers[biquadIndex, left] = leftGain;
                    }

                    if (IsTurningPoint(_carriers, biquadIndex, fp))
                    {
                        _carriers[biquadIndex, fp] = rightGain;
                    }
                }

                if (_vectors != null)
                {
                    if (IsTurningPoint(_vectors, biquadIndex, left))
                    {
                        _vectors[biquadIndex, left] = leftVector;
                    }

                    if (IsTurningPoint(_vectors, biquadIndex, fp))
                    {
                        _vectors[biquadIndex, fp] = rightVector;
                    }
                }
            }
        }

        private void CalculateResponse(double w, EQBiquadParams biquad, out double response, out double vector)
        {
            response = 0.0;
            vector = 0.0;

            double cos0 = Math.Cos(w);
            double sin0 = Math.Sin(w);
            double cos1 = Math.Cos(2.0 * w);
            double sin1 = Math.Sin(2.0 * w);

            // Numerator coefficients
            double r = 1.0 + (biquad.CoeffA * cos0) + (biquad.CoeffB * cos1);
            double i = (biquad.CoeffA * sin0) + (biquad.CoeffB * sin1);

            // Demonitator coefficients
            double r1 = 1.0 - (biquad.CoeffC * cos0) - (biquad.CoeffD * cos1);
            double i1 = -(biquad.CoeffC * sin0) - (biquad.CoeffD * sin1);

            // Calculate the plots
            if (_plotGain)
            {
                // The magnitude of H(e^jw) = E(1 + A·e^-jw + B·e^-2jw) / (1 - C·e^-jw - D·e^-2jw),
                // written with the cosines and sines of w and 2w.
                response = Math.Abs(biquad.CoeffE) * Math.Sqrt((Math.Pow(r, 2) + Math.Pow(i, 2)) / (Math.Pow(r1, 2) + Math.Pow(i1, 2)));
            }

            if (_plotPhase)
            {
                double numeratorAngle = Math.Atan2(-i, r);
                double denominatorAngle = Math.Atan2(-i1, r1);
                vector = numeratorAngle - denominatorAngle;
                if (biquad.CoeffE < 0)
                {
                    // A negative gain factor inverts the signal, which adds π to the phase.
                    vector = vector + Math.PI;
                }
            }
        }

        private bool IsTurningPoint(double[,] array, int biquad, int index)
        {
            bool isTurningPoint = false;
            // The first and last points always count as turning points, so the edges can be
            // overwritten.
            if (index == 0 || index == array.GetLength(1) - 1)
            {
                isTurningPoint = true;
            }
            else if (index >= 1 && index <= array.GetLength(1) - 2)
            {
                isTurningPoint =
                    !((array[biquad, index - 1] < array[biquad, index]) ==
                    (array[biquad, index] < array[biquad, index + 1]));
            }

            return isTurningPoint;
        }

        /// <summary>
        /// Returns the number of octaves per frequency range provided by the upper and lower frequencies.
        /// </summary>
        /// <returns> The octave/width measurement </returns>
        public double GetOctaveWidth()
        {
            double noOctaves = Math.Log(_maxFreq / _minFreq, 2);
            // Points per octave. For example, 20 Hz to 20480 Hz is 10 octaves, so 101 points gives
            // 10 points per octave.
            return (_numPoints - 1) / noOctaves;
        }

        /// <summary>
        /// Wraps the values in the array, in place, so that they fit within the range [-max, max].
        /// </summary>
        /// <param name="plotValues">The array of values to wrap.</param>
        /// <param name="max">The maximum width to limit the wrapping to.</param>
        internal static void UnwrapArray(double[] plotValues, double max)
        {
            double lastY = 0.0;

            for (int index = 0; index < plotValues.Count(); index++)
            {
                // The C# % operator keeps the sign of the dividend, so a second adjustment is
                // needed to fold the value into the range [-max, max].
                double wrappedY = plotValues[index] % (2 * max);

                if (wrappedY > max)
                {
                    wrappedY -= 2 * max;
                }
                else if (wrappedY < -max)
                {
                    wrappedY += 2 * max;
                }

                // A jump of more than 1.1 × max between neighbours is treated as a wrap. Both
                // points are pinned to opposite edges so the line crosses the plot border rather
                // than the middle. At index 0, lastY starts at 0, so the wrapped value never jumps
                // by more than max and index - 1 is not read.
                if (Math.Abs(wrappedY - lastY) > max * 1.1)
                {
                    if (lastY < 0)
                    {
                        plotValues[index - 1] = -max;
                        plotValues[index] = max;
                    }
                    else
                    {
                        plotValues[index - 1] = max;
                        plotValues[index] = -max;
                    }
                }
                else
                {
                    plotValues[index] = wrappedY;
                }

                // lastY tracks the wrapped value, not the pinned one, so the next comparison uses
                // the true position of the curve.
                lastY = wrappedY;
            }
        }
    }
}

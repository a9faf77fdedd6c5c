using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Calculates the values used for the FuncGenPlus graph.
    /// </summary>
    public class FuncGenPlusGraphCalc
    {
        /// <summary>
        /// The array to contain the values needed to plot the FuncGenPlus graph.
        /// </summary>
        private readonly double[] _plotData;

        /// <summary>
        /// The _minimum _display freq hz.
        /// </summary>
        private readonly double _minDisplayFreqHz;

        /// <summary>
        /// The _maximum _display freq hz.
        /// </summary>
        private readonly double _maxDisplayFreqHz;

        /// <summary>
        /// The _minimum _graph gain db.
        /// </summary>
        private readonly double _minGraphGainDb;

        /// <summary>
        /// The _maximum _graph gain db.
        /// </summary>
        private readonly double _maxGraphGainDb;

        /// <summary>
        /// The _log scale.
        /// </summary>
        private readonly double _logScale;

        /// <summary>
        /// The _gain db.
        /// </summary>
        private double _gainDb;

        /// <summary>
        /// The _function type.
        /// </summary>
        private GeneratorFunction _functionType;

        /// <summary>
        /// The _tone freq hz.
        /// </summary>
        private double _toneFreqHz;

        /// <summary>
        /// The _band pass in state.
        /// </summary>
        private bool _bandPassInState;

        /// <summary>
        /// The _band pass centre freq hz.
        /// </summary>
        private double _bandPassCentreFreqHz;

        /// <summary>
        /// The _band pass bandwidth oct.
        /// </summary>
        private double _bandPassBandwidthOct;

        /// <summary>
        /// The _low freq hz.
        /// </summary>
        private double _lowFreqHz;

        /// <summary>
        /// The _high freq hz.
        /// </summary>
        private double _highFreqHz;

        /// <summary>
        /// Event that occurrs when the values need to be plotted again.
        /// </summary>
        public event EventHandler GraphChanged;

        /// <summary>
        /// Initialises a new instance of the <see cref="FuncGenPlusGraphCalc"/> class.
        /// </summary>
        /// <param name="numPlotValues">
        /// The number of plot values.
        /// </param>
        /// <param name="minDisplayFreqHz">
        /// The minimum display freq hz.
        /// </param>
        /// <param name="maxDisplayFreqHz">
        /// The maximum display freq hz.
        /// </param>
        /// <param name="minGraphGainDb">
        /// The minimum graph gain db.
        /// </param>
        /// <param name="maxGraphGainDb">
        /// The maximum graph gain db.
        /// </param>
        public FuncGenPlusGraphCalc(int numPlotValues, double minDisplayFreqHz, double maxDisplayFreqHz,
                                     double minGraphGainDb, double maxGraphGainDb)
        {
            _plotData = new double[numPlotValues];
            _minDisplayFreqHz = minDisplayFreqHz;
            _maxDisplayFreqHz = maxDisplayFreqHz;
            _minGraphGainDb = minGraphGainDb;
            _maxGraphGainDb = maxGraphGainDb;
            // Three times the number of octaves in the display range. For example, 20 Hz to 20480
            // Hz is 10 octaves, giving 30, which CalcSweep uses as the dB drop across the width of
            // the graph.
            _logScale = 3 * Math.Log(_maxDisplayFreqHz / _minDisplayFreqHz) / Math.Log(2);
            // Runs once at construction with the default settings. At this point the function type
            // and gain are still at their defaults.
            SetPlotValue();
        }

        /// <summary>
        /// Gets or sets GainDb.
        /// </summary>
        public double GainDb
        {
            get => _gainDb;

            set
            {
                if (!_gainDb.Equals(value))
                {
                    _gainDb = value;
                    SetPlotValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets FunctionType.
        /// </summary>
        public GeneratorFunction FunctionType
        {
            get => _functionType;

            set
            {
                if (_functionType != value)
                {
                    _functionType = value;
                    SetPlotValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets ToneFreqHz.
        /// </summary>
        public double ToneFreqHz
        {
            get => _toneFreqHz;

            set
            {
                if (!_toneFreqHz.Equals(value))
                {
                    _toneFreqHz = value;
                    // The tone frequency affects only the sine and triangle plots, so other types
                    // skip the replot.
                    if (_functionType == GeneratorFunction.Sine || _functionType == GeneratorFunction.Triangle)
                    {
                        SetPlotValue();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether BandPassInState.
        /// </summary>
        public bool BandPassInState
        {
            get => _bandPassInState;

            set
            {
                if (_bandPassInState != value)
                {
                    _bandPassInState = value;
                    if (_functionType == GeneratorFunction.Noise)
                    {
                        SetPlotValue();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets BandPassCentreFreqHz.
        /// </summary>
        public double BandPassCentreFreqHz
        {
            get => _bandPassCentreFreqHz;

            set
            {
                if (!_bandPassCentreFreqHz.Equals(value))
                {
                    _bandPassCentreFreqHz = value;
                    UpdateBandPassFreqRange();
                }
            }
        }

        /// <summary>
        /// Gets or sets BandPassBandwidthOct.
        /// </summary>
        public double BandPassBandwidthOct
        {
            get => _bandPassBandwidthOct;

            set
            {
                if (!_bandPassBandwidthOct.Equals(value))
                {
                    _bandPassBandwidthOct = value;
                    UpdateBandPassFreqRange();
                }
            }
        }

        /// <summary>
        /// The update band pass freq range.
        /// </summary>
        public void UpdateBandPassFreqRange()
        {
            // The band is symmetric in octaves around the centre. For example, 1000 Hz with a
            // 2-octave bandwidth gives 500 Hz to 2000 Hz.
            _lowFreqHz = _bandPassCentreFreqHz * Math.Pow(2, -0.5 * _bandPassBandwidthOct);
            _highFreqHz = _bandPassCentreFreqHz * Math.Pow(2, 0.5 * _bandPassBandwidthOct);
            // The edges are always recomputed, so they are already correct when the function type
            // later switches to Noise.
            if (_functionType == GeneratorFunction.Noise)
            {
                SetPlotValue();
            }
        }

        /// <summary>
        /// The set plot value.
        /// </summary>
        private void SetPlotValue()
        {
            switch (_functionType)
            {
                case GeneratorFunction.Sine:
                case GeneratorFunction.Triangle:
                    CalcSineTriangle();
                    break;
                case GeneratorFunction.Sweep:
                    CalcSweep();
                    break;
                case GeneratorFunction.Noise:
                    CalcNoise();
                    break;
            }

            OnGraphChanged();
        }

        /// <summary>
        /// Raises the <see cref="GraphChanged"/> event.
        /// </summary>
        private void OnGraphChanged()
        {
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The calc sine triangle.
        /// </summary>
        private void CalcSineTriangle()
        {
            // The gain is normalised to the range 0 to 1 on the gain axis. Equal limits give 0 to
            // avoid dividing by zero. Negative results are floored, but results above 1 are not
            // capped.
            double value = _maxGraphGainDb.Equals(_minGraphGainDb)
                               ? 0
                               : (_gainDb - _minGraphGainDb) / (_maxGraphGainDb - _minGraphGainDb);
            if (value < 0)
            {
                value = 0;
            }

            for (int i = 0; i < _plotData.Length; i++)
            {
                // Draws two full cycles across the width, centred at 0.5 with an amplitude of half
                // the normalised gain.
                _plotData[i] = 0.5 + 0.5 * value * Math.Sin(4 * Math.PI * i / (_plotData.Length - 1));
            }
        }

        /// <summary>
        /// The frequency point.
        /// </summary>
        /// <param name="plotDataIndex">
        /// The plot data index.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        private double FrequencyPoint(int plotDataIndex)
        {
            double proportion = (double)plotDataIndex / (_plotData.Length - 1);
            return _minDisplayFreqHz * Math.Pow(_maxDisplayFreqHz / _minDisplayFreqHz, proportion);
        }

        /// <summary>
        /// The calc sweep.
        /// </summary>
        private void CalcSweep()
        {
            double adjustedGainPropGraph;
            double adjustedZeroPosProp;

            if (_maxGraphGainDb.Equals(_minGraphGainDb))
            {
                adjustedGainPropGraph = 0.0;
                adjustedZeroPosProp = 0.0;
            }
            else
            {
                adjustedGainPropGraph = (_gainDb - _minGraphGainDb) / (_maxGraphGainDb - _minGraphGainDb);
                // The left end of the sweep lies _logScale dB below the gain, expressed as a
                // fraction of the gain axis. For example, with an axis of -60 to 0 dB, a gain of 0
                // dB and a _logScale of 30, the line runs from 0.5 up to 1.0.
                adjustedZeroPosProp = adjustedGainPropGraph - _logScale / (_maxGraphGainDb - _minGraphGainDb);
            }

            for (int x = 0; x < _plotData.Length; x++)
            {
                _plotData[x] = adjustedZeroPosProp + ((adjustedGainPropGraph - adjustedZeroPosProp) * x / (_plotData.Length - 1));
            }
        }

        /// <summary>
        /// The calc noise.
        /// </summary>
        private void CalcNoise()
        {
            double adjustedGainPropGraph = _maxGraphGainDb.Equals(_minGraphGainDb)
                          ? 0
                          : (_gainDb - _minGraphGainDb) / (_maxGraphGainDb - _minGraphGainDb);
            for (int i = 0; i < _plotData.Length; i++)
            {
                double current = FrequencyPoint(i);
                // -1 puts points outside the band below the plotted range, so only the passband
                // appears at the gain level.
                _plotData[i] = (_bandPassInState && (current < _lowFreqHz || current > _highFreqHz))
                                   ? -1
                                   : adjustedGainPropGraph;
            }
        }

        /// <summary>
        /// Gets the plot values and states whether the plot shape can be filled or not.
        /// </summary>
        /// <param name="plotShapeIsFillable">
        /// Set to <see langword="true"/> if the shape plotted can be filled, otherwise <see langword="false"/>.
        /// </param>
        /// <returns>
        /// The plot points.
        /// </returns>
        public double[] GetPlotValues(out bool plotShapeIsFillable)
        {
            // Shapes can be filled only when the plot has a region to close, which means sine,
            // triangle, or band-passed noise.
            plotShapeIsFillable = _functionType == GeneratorFunction.Sine || _functionType == GeneratorFunction.Triangle ||
                                  (_functionType == GeneratorFunction.Noise && _bandPassInState);
            return _plotData.Clone() as double[];
        }
    }
}

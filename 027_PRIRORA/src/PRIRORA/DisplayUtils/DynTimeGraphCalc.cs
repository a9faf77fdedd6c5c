using PRIRORA.UtilsLib.Ranges;
using System;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// A class that plots a <see cref="DynTimeGraph"/> according to current settings.
    /// </summary>
    public class DynTimeGraphCalc
    {
        /// <summary>
        /// The minimum number of points to plot on the graph.
        /// </summary>
        public const int MinNumPoints = 4;

        /// <summary>
        /// The maximum value of a plotted point.
        /// </summary>
        private const double MaxPlottedValue = 1;

        /// <summary>
        /// The object to lock on for accessing this object's values.
        /// </summary>
        private readonly object _dataLock = new object();

        /// <summary>
        /// The number of points in the plot.
        /// </summary>
        private int _numPoints;

        /// <summary>
        /// The maximum time plotted for the attack from its leftmost limit to its end at the hold, in milliseconds.
        /// </summary>
        private double _maxAttackTime;

        /// <summary>
        /// The maximum time plotted for the hold from its leftmost limit to its end, in milliseconds.
        /// </summary>
        private double _maxHoldTime;

        /// <summary>
        /// The maximum time plotted for the release from its leftmost limit to its rightmost, in milliseconds.
        /// </summary>
        private double _maxReleaseTime;

        /// <summary>
        /// The time of the attack, from zero on the graph, to its end at the hold, in milliseconds.
        /// </summary>
        private double _attackTime;

        /// <summary>
        /// The time of the hold, from zero on the graph, to its end at the release, in milliseconds.
        /// </summary>
        private double _holdTime;

        /// <summary>
        /// The time of the release, from zero on the graph to its end, in milliseconds.
        /// </summary>
        private double _releaseTime;

        /// <summary>
        /// The index in the <see cref="_plotValues"/> array where the attack ends and the hold begins.
        /// </summary>
        private double _endOfAttackInGraph;

        /// <summary>
        /// The index in the <see cref="_plotValues"/> array where the hold ends and the release begins.
        /// </summary>
        private double _endOfHoldInGraph;

        /// <summary>
        /// The index in the <see cref="_plotValues"/> array where the release ends.
        /// </summary>
        private double _endOfReleaseInGraph;

        /// <summary>
        /// All the points in the graph. All are normalised in the range [0.0, 1.0], before being scaled by
        /// <see cref="MaxPlottedValue"/>.
        /// </summary>
        private double[] _plotValues;

        /// <summary>
        /// The type of plot this object is plotting.
        /// </summary>
        private DynTimePlotType _plotType;

        /// <summary>
        /// Event that occurs when the graph has been changed and a replot is required.
        /// </summary>
        public event EventHandler GraphChanged;

        /// <summary>
        /// Calculates an integer position in the plotValue array, given the current number of points in the
        /// graph, based upon the supplied double precision number.
        /// </summary>
        /// <param name="xPos">
        /// The number to calculate the value of the integer point from.
        /// </param>
        /// <returns>
        /// The calculated point.
        /// </returns>
        private int RoundAndLimit(double xPos)
        {
            // Clamps first, then converts. Convert.ToInt32 rounds to the nearest integer, with
            // halves going to the even neighbour, whereas the base dynamics class floors. For
            // example, 2.5 gives 2 and 3.5 gives 4.
            return (Convert.ToInt32((xPos).RangeLimit(0, _numPoints - 1)));
        }

        /// <summary>
        /// Sets the number of points for plotting the graph.
        /// </summary>
        /// <param name="numPoints">
        /// The number of points to use in the plot
        /// </param>
        public void SetNumPoints(int numPoints)
        {
            // Values below MinNumPoints are raised to it, which guarantees at least one point per
            // section when the range is split into thirds in Recalculate.
            numPoints = Math.Max(numPoints, MinNumPoints);
            lock (_dataLock)
            {
                _numPoints = numPoints;
                // Allocated under the lock so GetPlotValueArray never sees a length that differs
                // from _numPoints.
                _plotValues = new double[_numPoints];
            }
            Recalculate();
        }

        /// <summary>
        /// Sets the maximum limits that the plotted <see cref="_attackTime"/>, <see cref="_holdTime"/>, and
        /// <see cref="_releaseTime"/> should normalise against in the <see cref="_plotValues"/> array.
        /// </summary>
        /// <param name="maxAttackTime">
        /// The maximum time plotted for the attack from its start to its end, in milliseconds.
        /// </param>
        /// <param name="maxHoldTime">
        /// The maximum time plotted for the hold from its end at the attack to its end, in milliseconds.
        /// </param>
        /// <param name="maxReleaseTime">
        /// The maximum time plotted for the release from its start to its end, in milliseconds.
        /// </param>
        public void SetMaxTimes(double? maxAttackTime = null, double? maxHoldTime = null, double? maxReleaseTime = null)
        {
            var dataChanged = false;
            lock (_dataLock)
            {
                if (maxAttackTime != null)
                {
                    // Only arguments that are supplied and actually differ trigger a
                    // recalculation. Arguments left null keep their current maximum.
                    dataChanged = dataChanged || maxAttackTime != _maxAttackTime;
                    _maxAttackTime = (double) maxAttackTime;
                }

                if (maxHoldTime != null)
                {
                    dataChanged = dataChanged || maxHoldTime != _maxHoldTime;
                    _maxHoldTime = (double) maxHoldTime;
                }

                if (maxReleaseTime != null)
                {
                    dataChanged = dataChanged || maxReleaseTime != _maxReleaseTime;
                    _maxReleaseTime = (double) maxReleaseTime;
                }
            }

            if (dataChanged)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Sets the times for which of the attack, hold, or release should be plotted.
        /// </summary>
        /// <param name="attackTime">
        /// The time of the attack, in milliseconds.
        /// </param>
        /// <param name="holdTime">
        /// The time of the hold, in milliseconds.
        /// </param>
        /// <param name="releaseTime">
        /// The time of the release, in milliseconds.
        /// </param>
        public void SetTimes(double? attackTime = null, double? holdTime = null, double? releaseTime = null)
        {
            var dataChanged = false;
            lock (_dataLock)
            {
                if (attackTime != null)
                {
                    // Same rule as the maximum times: arguments left null are unchanged, and equal
                    // values do not cause a replot.
                    dataChanged = dataChanged || attackTime != _attackTime;
                    _attackTime = (double) attackTime;
                }

                if (holdTime != null)
                {
                    dataChanged = dataChanged || holdTime != _holdTime;
                    _holdTime = (double) holdTime;
                }

                if (releaseTime != null)
                {
                    dataChanged = dataChanged || releaseTime != _releaseTime;
                    _releaseTime = (double) releaseTime;
                }
            }

            if (dataChanged)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Instantiates an instance of the <see cref="DynTimeGraphCalc"/> class.
        /// </summary>
        /// <param name="numPoints">
        /// The number of points to plot on the graph.
        /// </param>
        /// <param name="initPlotType">
        /// The type of plot this object will be plotting.
        /// </param>
        public DynTimeGraphCalc(int numPoints, DynTimePlotType initPlotType)
        {
            _plotType = initPlotType;

            // Arbitrary default values
            _attackTime = 0;
            _holdTime = 0;
            _releaseTime = 0;
            _endOfAttackInGraph = 0;
            _endOfHoldInGraph = 0;
            _endOfReleaseInGraph = 0;
            // A maximum of 1 avoids the zero-maximum branch in Recalculate before the real limits
            // arrive.
            _maxAttackTime = 1;
            _maxHoldTime = 1;
            _maxReleaseTime = 1;
            // Must come last, because it calls Recalculate, which reads every field set above.
            SetNumPoints(numPoints);
        }

        /// <summary>
        /// Gets the number of points on the graph.
        /// </summary>
        public int NumPoints => _numPoints;

        /// <summary>
        /// Gets or sets the type of plot this object is plotting.
        /// </summary>
        public DynTimePlotType PlotType
        {
            get => _plotType;
            set
            {
                // A replot happens only on an actual change, which avoids a redundant GraphChanged
                // event.
                if (_plotType != value)
                {
                    _plotType = value;
                    Recalculate();
                }
            }
        }

        /// <summary>
        /// Gets the position on the X axis where the attack of the plotted <see cref="DynTimeGraph"/> ends.
        /// </summary>
        public int AttackPoint => RoundAndLimit(_endOfAttackInGraph);

        /// <summary>
        /// Gets the position on the X axis where the hold of the plotted <see cref="DynTimeGraph"/> ends.
        /// </summary>
        public int HoldPoint => RoundAndLimit(_endOfHoldInGraph);

        /// <summary>
        /// Gets the position on the X axis where the release of the plotted <see cref="DynTimeGraph"/> ends.
        /// </summary>
        public int ReleasePoint => RoundAndLimit(_endOfReleaseInGraph);

        /// <summary>
        /// Recalculates the <see cref="_plotValues"/> array of points and notifies interested parties that its
        /// contents have changed.
        /// </summary>
        private void Recalculate()
        {
            // Skip recalculating while a time exceeds its maximum, such as during user editing
            if (_attackTime > _maxAttackTime || _holdTime > _maxHoldTime || _releaseTime > _maxReleaseTime)
            {
                // In this case the old _plotValues and end positions are kept, and GraphChanged is
                // not raised.
                return;
            }

            // The _plotValues array should be updated before the GraphChanged event handler is called, so that
            // a receiver of the event can make use of the new graph reliably

            // Locking to protect multi-threaded use
            lock (_dataLock)
            {
                // Work out how long in units of _numPoints to plot each of the times over, where all three members
                // add up to the total _numPoints, but each portion is added proportionally to how long that portion
                // will be plotted vs. the maximum time that can be plotted in that portion.
                int numPointsPerSection = (_numPoints - 1) / 3;

                // Protect against divsion by zero in user editing
                double attackFactor = _maxAttackTime == 0 ? 0 : _attackTime / _maxAttackTime;
                // A zero maximum makes that section collapse to zero width instead of producing
                // NaN.
                double holdFactor = _maxHoldTime == 0 ? 0 : _holdTime / _maxHoldTime;
                double releaseFactor = _maxReleaseTime == 0 ? 0 : _releaseTime / _maxReleaseTime;

                // Raising the ratio to the power 0.4 widens short times so they stay visible. For
                // example, with 100 points, 33 points per section and an attack at 10% of its
                // maximum, the section is 0.1^0.4 ≈ 0.398, which gives about 13.1 points.
                _endOfAttackInGraph = Math.Pow(attackFactor, 0.4) * numPointsPerSection;
                _endOfHoldInGraph = _endOfAttackInGraph + (Math.Pow(holdFactor, 0.4) * numPointsPerSection);
                // The three sections add up to at most 3 × numPointsPerSection, which is at most
                // _numPoints - 1, so the release always ends within the array.
                _endOfReleaseInGraph = _endOfHoldInGraph + (Math.Pow(releaseFactor, 0.4) * numPointsPerSection);

                // Calculate the output data points normalised in the range [0.0, 1.0]
                for (int x = 0; x < _numPoints; x++)
                {
                    double yVal;

                    // With a zero-length attack this branch is never entered, so dividing by
                    // _endOfAttackInGraph cannot happen.
                    if (x < _endOfAttackInGraph)
                    {
                        // Attack
                        yVal = x / _endOfAttackInGraph;
                    }
                    else if (x <= _endOfHoldInGraph)
                    {
                        // Hold
                        yVal = 1.0;
                    }
                    else if (x <= _endOfReleaseInGraph)
                    {
                        // Release
                        yVal = (_endOfReleaseInGraph - x) / (_endOfReleaseInGraph - _endOfHoldInGraph);
                    }
                    else
                    {
                        // Beyond plotted release
                        yVal = 0.0;
                    }

                    if (PlotType == DynTimePlotType.StartOpen)
                    {
                        // A release plot shows the inverted envelope, rising from 0 to 1 where the
                        // other plots fall.
                        yVal = 1.0 - yVal;
                    }

                    _plotValues[x] = yVal * MaxPlottedValue;
                }
            }


            // Notify anyone who's listening that the graph has changed!
            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the <see cref="_plotValues"/> array as a copy in its own array.
        /// </summary>
        /// <returns>The <see cref="_plotValues"/> array.</returns>
        public double[] GetPlotValueArray()
        {
            double[] plotValues;
            lock (_dataLock)
            {
                plotValues = new double[_plotValues.Count()];
                _plotValues.CopyTo(plotValues, 0);
            }

            return plotValues;
        }
    }
}

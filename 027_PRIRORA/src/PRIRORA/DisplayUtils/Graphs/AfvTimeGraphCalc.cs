/*
 * Lays out the five time parameters of a graph along a normalised x axis. SetValue and SetMax
 * ignore negative input and call RecalcPlotData only when a stored number actually changes.
 * RecalcPlotData rebuilds every x position under the lock and then raises PlotDataChanged outside
 * it. GetXPosition reads the result, and ToYPosition places DelayTime and FallTime at height 0 and
 * the rest at 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.Graphs
{
    public static class AfvTimeGraphCalcExtensions
    {
        public static double ToYPosition(this AfvTimeGraphCalc.Parameter parameter)
        {
            switch (parameter)
            {
                case AfvTimeGraphCalc.Parameter.DelayTime:
                case AfvTimeGraphCalc.Parameter.FallTime:
                    return 0;
                default:
                    return 1;
            }
        }
    }

    public class AfvTimeGraphCalc
    {
        // Exponent for the relative shaping of the time axis.
        const double CurvatureExponent = 0.3;

        #region Types
        public enum Parameter
        {
            DelayTime,
            RiseTime,
            OnTime,
            HoldTime,
            FallTime
        }
        #endregion

        #region Events
        public event EventHandler PlotDataChanged;
        #endregion

        #region Member vars
        readonly object lockStateLockObj = new object();
        readonly Dictionary<Parameter, double> xPositions = AllParameters.ToDictionary(p => p, p => 0.0);
        readonly Dictionary<Parameter, double> values = AllParameters.ToDictionary(p => p, p => 0.0);
        /// <summary>
        /// Maximums default to 1 so every ratio is defined before SetMax is called; positions stay
        /// 0 until the first recalculation.
        /// </summary>
        readonly Dictionary<Parameter, double> maxValues = AllParameters.ToDictionary(p => p, p => 1.0);
        #endregion

        #region Static vars
        /// <summary>
        /// Enum declaration order fixes the order in which positions accumulate along the x axis.
        /// </summary>
        public static readonly IEnumerable<Parameter> AllParameters = Enum.GetValues(typeof(Parameter)).Cast<Parameter>();
        #endregion

        #region Public methods
        public void SetMax(Parameter parameter, double max)
        {
            if (max >= 0)
            {
                bool changed = false;

                lock (lockStateLockObj)
                {
                    if (!maxValues[parameter].Equals(max))
                    {
                        maxValues[parameter] = max;
                        changed = true;
                    }
                }

                if (changed) RecalcPlotData();
            }
        }
        public void SetValue(Parameter parameter, double value)
        {
            if (value >= 0)
            {
                bool changed = false;

                lock (lockStateLockObj)
                {
                    if (!values[parameter].Equals(value))
                    {
                        values[parameter] = value;
                        changed = true;
                    }
                }

                if (changed) RecalcPlotData();
            }
        }
        #endregion

        #region Private methods
        void RecalcPlotData()
        {
            lock (lockStateLockObj)
            {
                double curXPosition = 0;

                foreach (Parameter parameter in AllParameters)
                {
                    double value = values[parameter];
                    double maxValue = maxValues[parameter];

                    // Each parameter adds (value / max) raised to 0.3, skipped when max is 0 to
                    // avoid dividing by zero; a value of 0.5 with max 1 adds about 0.81.
                    curXPosition += maxValue.Equals(0) ? 0 : Math.Pow(value / maxValue, CurvatureExponent);
                    // Dividing the running total by the parameter count, 5, keeps the last
                    // position at most 1 while every value is within its max: all values at max
                    // give 0.2, 0.4, 0.6, 0.8 and 1.
                    xPositions[parameter] = curXPosition / AllParameters.Count();
                }
            }

            PlotDataChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Public properties
        public double GetXPosition(Parameter parameter)
        {
            return xPositions[parameter];
        }
        #endregion
    }
}

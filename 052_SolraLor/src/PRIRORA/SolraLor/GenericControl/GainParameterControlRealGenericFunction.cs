/*
 * Holds a real-valued gain for a parameter controller and keeps its allowed min and max in step
 * with an attached decibel range. Assigning GainRange moves the RangeChanged subscription to the
 * new range and recomputes the limits. The limits come from that range, or fall back to -100 to
 * 100 when there is none. In a master/slave grouping, each master first recomputes its limits from
 * all of its slaves' ranges. The current value reaches hardware through a handler that the
 * controller installs through the interface.
 */
using System;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
    public abstract class GainParameterControlRealGenericFunction : RealGenericFunction, IParameterControllerFunction<double>, IParameterControllerFunction
    {
        public const double DefaultValue = 0d;
        public const double DefaultMin = -100d, DefaultMax = 100d;
        /// <summary>
        /// The default value is 0 unless a subclass passes another. The limits stay at -100 to 100
        /// until a GainRange is assigned.
        /// </summary>
        protected GainParameterControlRealGenericFunction(double defaultValue = DefaultValue) : base(new RealValueEventArgs(defaultValue), DefaultMin, DefaultMax)
        {
        }

        public GenericFunction GenericFunction
        {
            get { return this; }
        }

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        double IParameterControllerFunction<double>.CurrentValue
        {
            get { return CurrentRealValue.RealValue; }
        }

        void IParameterControllerFunction<double>.SetValue(double value)
        {
            SetValue(new RealValueEventArgs(value));
        }

        private Action<double> _updateHardwareHandler;

        void IParameterControllerFunction<double>.SetUpdateHardwareHandler(Action<double> handler)
        {
            _updateHardwareHandler = handler;
        }

        private IDecibelRange _gainRange;
        public IDecibelRange GainRange
        {
            get { return _gainRange; }
            internal set
            {
                // Unsubscribes from the old range first, so that range's RangeChanged no longer
                // recomputes this function's limits.
                if (_gainRange != null)
                {
                    _gainRange.RangeChanged -= OnGainRangeChanged;
                    _gainRange = null;
                }
                _gainRange = value;
                if (_gainRange != null)
                {
                    _gainRange.RangeChanged += OnGainRangeChanged;
                }
                // Runs even when the new value is null, which resets the limits to the defaults.
                UpdateMinMax();
            }
        }

        private void OnGainRangeChanged(object sender, EventArgs args)
        {
            UpdateMinMax();
        }

        private void UpdateMinMax()
        {
            // Masters recompute before this function sets its own limits, so a change to a slave's
            // range also widens or narrows its masters.
            if (GenericGrouping is MasterSlaveGenericGrouping masterSlave)
            {
                foreach (var master in masterSlave.GetMasterFunctions().OfType<GainParameterControlRealGenericFunction>())
                {
                    master.UpdateMinMaxFromSlaves();
                }
            }

            var range = GainRange;
            if (range != null)
            {
                SetGroupedMinMax(range.LowerLimitDecibels, range.UpperLimitDecibels, null, null);
            }
            else
            {
                SetGroupedMinMax(DefaultMin, DefaultMax, null, null);
            }
        }

        private void UpdateMinMaxFromSlaves()
        {
            if (GenericGrouping is MasterSlaveGenericGrouping masterSlave)
            {
                // The sentinels start inverted, so the first range replaces both. For example,
                // slaves with -60..10 and -40..20 give -60..20, the smallest lower and largest
                // upper limit.
                double minValue = double.MaxValue, maxValue = double.MinValue;
                foreach (var range in masterSlave.GetSlaveFunctions().OfType<GainParameterControlRealGenericFunction>()
                    .Select(a => a.GainRange).Where(gainRange => gainRange != null))
                {
                    if (range.LowerLimitDecibels < minValue)
                    {
                        minValue = range.LowerLimitDecibels;
                    }
                    if (range.UpperLimitDecibels > maxValue)
                    {
                        maxValue = range.UpperLimitDecibels;
                    }
                }

                // The sentinels are still unchanged only when no slave has a GainRange. In that
                // case the master falls back to -100 to 100.
                if (minValue.Equals(double.MaxValue) || maxValue.Equals(double.MinValue))
                {
                    minValue = DefaultMin;
                    maxValue = DefaultMax;
                }
                SetGroupedMinMax(minValue, maxValue, null, null);
            }
        }

        protected override void UpdateHardware()
        {
            // Does nothing until a handler has been installed.
            _updateHardwareHandler?.Invoke(CurrentRealValue.RealValue);
        }
    }
}

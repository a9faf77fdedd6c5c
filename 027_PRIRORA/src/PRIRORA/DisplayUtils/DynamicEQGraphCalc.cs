/*
 * Presents the combined response of all dynamic EQ bands as a single cached curve, with a
 * MultiEQGraphCalc holding one function per band. Update forwards one band's parameters to the
 * inner calculator and, by default, rebuilds the cache. UpdatePlotValues replaces the cache and
 * raises GraphChanged while holding the lock. Readers get a copy of the cache, and per-band curves
 * are not available.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public class DynamicEQGraphCalc : IMultiEQGraphCalc
    {
        private readonly MultiEQGraphCalc multiEQGraphCalc;
        private readonly EQGraphPlotType plotType;
        private readonly int numBands;

        private readonly object       dataLock = new object();

        private double[] plotValues;

        public DynamicEQGraphCalc(double minFreq, double maxFreq, int numPoints, int numBands, EQGraphPlotType plotType)
        {
            this.numBands  = numBands;
            this.plotType = plotType;
            // The inner calculator is told whether the curve is in dB or phase from the plot type
            // chosen here. That plot type then applies to every cached curve.
            this.multiEQGraphCalc = new MultiEQGraphCalc(minFreq, maxFreq, numPoints, this.NumFunctions, this.plotType == EQGraphPlotType.db, this.plotType == EQGraphPlotType.phase, 180);
            this.plotValues = new double[numPoints];
        }

        public int NumPoints => this.multiEQGraphCalc?.NumPoints ?? 0;

        public int NumFunctions => this.numBands;

        public event EventHandler<GraphUpdateEventArgs> GraphChanged;

        public void Update(int  band, EQGraphValueEventArgs  args, bool  updatePlotValues =  true)
        {
            lock (this.dataLock)
            {
                // A band index at or above numBands, or null args, is ignored without rebuilding
                // or raising the event.
                if (band < this.numBands && args != null)
                {
                    this.multiEQGraphCalc.Update( band,  args);

                    // Pass false when sending several bands in a row, then call UpdatePlotValues
                    // once to rebuild and notify only once.
                    if (updatePlotValues)
                    {
                        this.UpdatePlotValues();
                    }
                }
            }
        }

        public void UpdatePlotValues()
        {
            lock (this.dataLock)
            {
                this.plotValues = multiEQGraphCalc.GetPlotValueArray(true, plotType);
                // Handlers run while dataLock is held, so Update or GetPlotValueArray calls from
                // other threads wait until every handler returns.
                GraphChanged?.Invoke(this, new GraphUpdateEventArgs(null));
            }
        }

        public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType)
        {
            lock (this.dataLock)
            {
                // Both parameters are ignored. The cache always holds the in-circuit total for the
                // constructor's plot type. The clone keeps callers from writing into the cache.
                return (double[])this.plotValues.Clone();
            }
        }

        public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType)
        {
            throw new System.NotImplementedException("Per-band Dynamic EQ graphs are not supported");
        }

        public double GetPoint(double frequency)
        {
            // Goes straight to the inner calculator without taking dataLock.
            return this.multiEQGraphCalc.GetPoint(frequency);
        }
    }
}

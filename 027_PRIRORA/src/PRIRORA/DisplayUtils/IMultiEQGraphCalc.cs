/*
 * Contract for an EQ calculator over several functions: combined or single-function plot arrays, a
 * value at a given frequency, and a change event.
 */
using System;

namespace PRIRORA.DisplayUtils
{
    public interface IMultiEQGraphCalc
    {
        int NumFunctions { get; }

        event EventHandler<GraphUpdateEventArgs> GraphChanged;

        double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType);
        double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType);
        int NumPoints { get; }
        double GetPoint(double frequency);
    }
}

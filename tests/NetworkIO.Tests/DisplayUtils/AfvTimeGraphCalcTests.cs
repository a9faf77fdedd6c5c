using System.Collections.Generic;
using PRIRORA.DisplayUtils.Graphs;
using Xunit;
using P = PRIRORA.DisplayUtils.Graphs.AfvTimeGraphCalc.Parameter;

/// <summary>
/// The AFV time graph as the AFV time plot (094) drives it: parameter values and maxima go in,
/// PlotDataChanged tells the plot to redraw, and GetXPosition gives each point's normalised x.
/// </summary>
public class AfvTimeGraphCalcTests
{
    [Fact]
    public void EachPointSitsAfterTheSumOfTheOnesBeforeIt()
    {
        var calc = new AfvTimeGraphCalc();
        int changes = 0;
        calc.PlotDataChanged += (s, e) => changes++;

        calc.SetValue(P.DelayTime, 1);
        calc.SetMax(P.RiseTime, 2);
        calc.SetValue(P.RiseTime, 2);
        calc.SetValue(P.RiseTime, 2);

        Assert.Equal(3, changes);
        Assert.Equal(0.2, calc.GetXPosition(P.DelayTime), 9);
        Assert.Equal(0.4, calc.GetXPosition(P.RiseTime), 9);
        Assert.Equal(0.4, calc.GetXPosition(P.FallTime), 9);
    }

    [Fact]
    public void ParameterWithZeroMaxAddsNoWidth()
    {
        var calc = new AfvTimeGraphCalc();
        calc.SetValue(P.OnTime, 1);
        calc.SetMax(P.HoldTime, 0);
        calc.SetValue(P.HoldTime, 3);

        Assert.Equal(0.2, calc.GetXPosition(P.HoldTime), 9);
        Assert.Equal(0.2, calc.GetXPosition(P.FallTime), 9);
    }
}

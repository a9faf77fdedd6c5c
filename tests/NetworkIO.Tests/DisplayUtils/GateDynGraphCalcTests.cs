using PRIRORA.DisplayUtils;
using Xunit;

/// <summary>
/// The gate curve as the compressor/gate plot (094) draws it: SetValues from the gate's
/// parameters, GraphChanged to redraw, the plot values and the threshold/range markers.
/// </summary>
public class GateDynGraphCalcTests
{
    [Fact]
    public void BelowThresholdGainFallsBySlopeDownToTheRange()
    {
        // 61 points over 60 dB: point i is an input of (i - 60) dB.
        var calc = new GateDynGraphCalc(61, 60);
        int changes = 0;
        calc.GraphChanged += (s, e) => changes++;

        calc.SetValues(range: -20, slope: 2, threshold: -30, knee: 2);

        double[] plot = calc.GetPlotValueArray();
        Assert.Equal(1, changes);
        Assert.Equal(-10, plot[50], 9);   // above the knee: untouched
        Assert.Equal(-50, plot[20], 9);   // 10 dB under threshold, slope 2: 10 dB more cut
        Assert.Equal(-75, plot[5], 9);    // 25 dB under: the cut stops at the -20 dB range
        Assert.Equal(30, calc.ThresholdPoint);
        Assert.Equal(10, calc.RangePoint); // range reached 20 dB under the threshold
    }
}

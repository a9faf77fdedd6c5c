using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.GUIFramework.Assigner.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;

/// <summary>
/// The non-visual side of the meter bars (045): the updater that drives a signal bar from the
/// values MeterSlots holds, and the break points the bar brushes and scales are drawn at.
/// </summary>
public class MeterBarTests
{
    private class OverloadLight : IHandlesMeterOverloadUpdates
    {
        public readonly List<bool> States = new List<bool>();

        public void UpdateOverloadState(bool overloadState) => States.Add(overloadState);
    }

    [Fact]
    public void SignalBarUpdaterShowsTheSlotOverloadUnlessOverloadDisplayIsOff()
    {
        var cache = MeterSlotsTests.Dsp.Value;
        var info = new MeterFormatConverter.SingleMeterBarInfo();
        info.MeterEntries.Add(new MeterEntry(MeterDomain.Dsp, 2, 3));
        var light = new OverloadLight();
        var updater = new SignalMeterBarUpdater(MeterDisplayType.SignalSmall);
        updater.SetOverloadUpdateHandler(light);
        updater.SetMeterBarInfo(info);

        cache.UpdateMeter(2, 3, 1.0, true);
        updater.RefreshAndUpdate();
        updater.RefreshAndUpdate();
        updater.SetDisplayOverload(false);
        updater.RefreshAndUpdate();

        Assert.Equal(new[] { true, false }, light.States);
    }

    [Fact]
    public void BreakPointsSitAtTheirScaleFillFromTheTop()
    {
        // Standard signal scale -42 -36 -24 -18 -12 -6 -3 0: caution -18 dB fills 3/7, warning
        // -9 dB fills 4.5/7.
        var heights = MeterBreakPointDisplayValues.GetBreakPointHeights(140, MeterDisplayType.SignalSmall);

        Assert.Equal(80, heights.CautionBpHeight, 6);
        Assert.Equal(50, heights.WarningBpHeight, 6);
    }
}

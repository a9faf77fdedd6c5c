using PRIRORA.AssignerLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

/// <summary>
/// The meter settings as knobs in the assigner: a control assigned to MeterPeakHoldDuration sets
/// the hold time that the meter slots read.
/// </summary>
[Collection("Console")]
public class MeterSettingsTests
{
    [Fact]
    public void PeakHoldKnobInTheAssignerChangesThePeakHold()
    {
        Assert.NotNull(AssignerTests.TheAssigner);
        if (!SystemFilePaths.ProductFileStructureKnown)
        {
            SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
        }
        Singleton<MeterSettings>.Instance.CreateAssignerFunctions();
        // Each domain registers once per process (MeterSlotsTests takes all three), so this cache stands alone.
        var cache = new MeterValuesCache(new MeteringProfile(MeterDomain.Dsp, 1, 1) { SignalFormat = SignalFormat.Logarithmic });
        var entry = new MeterEntry(MeterDomain.Dsp, 0, 0);

        cache.UpdateMeter(0, 0, 0.9, false);
        cache.UpdateMeter(0, 0, 0.1, false);
        Assert.Equal(0.9, cache.GetRawAndPeakMeterValue(entry)[1]);

        var knob = new EventAssignerControl("PeakHoldKnob", AssignerRegularity.PerAutomatic, 53, 0);
        AssignerTests.TheAssigner.AssignByName(knob, "MeterPeakHoldDuration", AssignerRegularity.PerConsole, 0, 0, AssignerFunctionLocation.Here);
        knob.Send(new RealValueEventArgs(0));

        Assert.Equal(0, Singleton<MeterSettings>.Instance.PeakHoldDuration);
        cache.UpdateMeter(0, 0, 0.1, false);
        Assert.Equal(new[] { 0.1, 0.1 }, cache.GetRawAndPeakMeterValue(entry));
    }
}

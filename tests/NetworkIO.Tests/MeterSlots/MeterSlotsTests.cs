using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;

/// <summary>
/// Meters registered through MeterSlots.RegisterMetering are fed through the cache it returns and
/// read back by entry, the way the meter bars read them.
/// </summary>
public class MeterSlotsTests
{
    // Each domain registers once per process; the meter bar tests read the same Dsp registration.
    internal static readonly System.Lazy<MeterValuesCache> Dsp = new System.Lazy<MeterValuesCache>(
        () => PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.Dsp, 3, 4)));

    // The Dante domain is the one 087's metering server registers, so the latching case uses Daw.
    private static readonly System.Lazy<MeterValuesCache> Daw = new System.Lazy<MeterValuesCache>(
        () => PRIRORA.MeterSlotsLib.MeterSlots.RegisterMetering(new MeteringProfile(MeterDomain.Daw, 2, 8) { LatchOverloads = true }));

    [Fact]
    public void RegisteredMeterGivesRawAndPeakBack()
    {
        var cache = Daw.Value;

        cache.UpdateFullMeter(1, 5, 0.25, 0.75, true);

        var entry = new MeterEntry(MeterDomain.Daw, 1, 5);
        Assert.Equal(new[] { 0.25, 0.75 }, PRIRORA.MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(entry));
        Assert.Equal(0.25, PRIRORA.MeterSlotsLib.MeterSlots.GetRawMeterValue(entry));
        Assert.True(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(entry));
    }

    [Fact]
    public void OverloadIsDroppedByTheNextQuietLevelUnlessLatched()
    {
        var plain = Dsp.Value;
        var latching = Daw.Value;

        foreach (var cache in new[] { plain, latching })
        {
            cache.UpdateMeter(0, 0, 1.0, true);
            cache.UpdateMeter(0, 0, 0.1, false);
        }

        Assert.False(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(new MeterEntry(MeterDomain.Dsp, 0, 0)));
        Assert.True(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(new MeterEntry(MeterDomain.Daw, 0, 0)));
        Assert.True(latching.ResetLatchedOverload(0, 0));
        Assert.False(PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(new MeterEntry(MeterDomain.Daw, 0, 0)));
    }
}

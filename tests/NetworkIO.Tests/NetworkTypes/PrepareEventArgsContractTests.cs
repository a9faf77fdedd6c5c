using System.IO;
using PRIRORA.NetworkTypes;
using ProtoBuf.Meta;
using Xunit;

/// <summary>
/// The protobuf contract of the prepare event args, through the model the way the value event
/// args are registered (base added to RuntimeTypeModel.Default, CompileInPlace).
/// </summary>
public class PrepareEventArgsContractTests
{
    [Fact]
    public void MeterPrepareSentAsBaseComesBackWithItsSources()
    {
        var model = RuntimeTypeModel.Default;
        if (model[typeof(PrepareEventArgs)] == null)
            model.Add(typeof(PrepareEventArgs), true);
        model.CompileInPlace();

        var sent = new MeterPrepareEventArgs { DisplayAs = DisplayAs.DisplayAsGain, Legends = new[] { "Gain", "Gn" } };
        sent.SourceInfoList.Add(new MeterPrepareEventArgs.DspPeakSourceInfo(
            new MeterEntry(MeterDomain.Dante, 2, 7), new MeterEntry(3, 9), MeterSourceFormattingInfo.FormatUnawareFormattingInfo));

        PrepareEventArgs received;
        using (var stream = new MemoryStream())
        {
            model.Serialize(stream, sent);
            stream.Position = 0;
            received = (PrepareEventArgs) model.Deserialize(stream, null, typeof(PrepareEventArgs));
        }

        var meter = Assert.IsType<MeterPrepareEventArgs>(received);
        Assert.Equal(DisplayAs.DisplayAsGain, meter.DisplayAs);
        Assert.Equal("Gain", meter.LongestLegend());
        var source = Assert.IsType<MeterPrepareEventArgs.DspPeakSourceInfo>(Assert.Single(meter.SourceInfoList));
        Assert.Equal(new MeterEntry(MeterDomain.Dante, 2, 7), source.DspPeakMeterEntry);
        Assert.Equal(new MeterEntry(MeterDomain.Dsp, 3, 9), source.MeterEntry);
    }
}

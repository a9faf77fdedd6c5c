using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using Channel = DanteFacade.Routing.Channel;
using TxChannel = PRIRORA.DanteDotNet.Routing.TxChannel;

namespace PRIRORA.TempestDante.IODevice
{
  /// <summary>
  /// Represents an locally-installed IO device that is also an audio input channel; its routing
  /// channel is one of the device's transmit channels.
  /// </summary>
  public sealed class GenericDanteDeviceAudioInputChannel : GenericDanteDeviceAudioChannel
  {
    private static readonly SeverityTraceSource ms_trace = new SeverityTraceSource("TempestDante.IODevice.GenericDanteDeviceAudioInputChannel");

    private GenericDanteDeviceAudioInputChannel(Slot slot, int number, TxChannel channel = null)
      : base(new DeviceIODomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Source, Signals.Audio, 1u, null, null), channel)
    {
    }

    public static GenericDanteDeviceAudioInputChannel[] BuildRange(Slot slot, int count)
    {
      return Enumerable.Range(1, count).Select(number => new GenericDanteDeviceAudioInputChannel(slot, number)).ToArray();
    }

    public static GenericDanteDeviceAudioInputChannel[] BuildRange(Slot slot, DeviceTxChannels routingChannels)
    {
      PriroraAssert.Assert(slot != null, "slot != null");
      PriroraAssert.Assert(routingChannels != null, "routingChannels != null");

      return routingChannels.AllChannels.Select((channel, number) => new GenericDanteDeviceAudioInputChannel(slot, number + 1, channel)).ToArray();
    }

    public override SeverityTraceSource Trace
    {
      get { return ms_trace; }
    }

    protected override string GenerateLabel()
    {
      var txChannel = RoutingChannel as TxChannel;

      return txChannel != null ? ((Channel) txChannel).Name : base.GenerateLabel();
    }

    /// <summary>
    /// A transmit channel raises no name-change event, so there is nothing to register for.
    /// </summary>
    protected override void RegisterForLabelChanges()
    {
    }

    protected override void UnregisterForLabelChanges()
    {
    }
  }
}

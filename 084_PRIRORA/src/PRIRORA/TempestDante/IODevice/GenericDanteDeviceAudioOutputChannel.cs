using System.Diagnostics;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using Channel = DanteFacade.Routing.Channel;
using RxChannel = PRIRORA.DanteDotNet.Routing.RxChannel;

namespace PRIRORA.TempestDante.IODevice
{
  /// <summary>
  /// Represents an locally-installed IO device that is also an audio output channel.
  /// </summary>
  public sealed class GenericDanteDeviceAudioOutputChannel : GenericDanteDeviceAudioChannel
  {
    private static readonly SeverityTraceSource ms_trace = new SeverityTraceSource("TempestDante.IODevice.GenericDanteDeviceAudioOutputChannel");

    #region Construction

    /// <summary>
    /// Constructs one instance.
    /// </summary>
    /// <param name="slot">The slot.</param>
    /// <param name="number">The slot-unique channel number.</param>
    /// <param name="channel">The optional <see cref="RxChannel"/>.</param>
    private GenericDanteDeviceAudioOutputChannel(Slot slot, int number, RxChannel channel = null)
      : base(new DeviceIODomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Destination, Signals.Audio, 1u, null, null), channel)
    {
    }

    /// <summary>
    /// Builds the range.
    /// </summary>
    /// <param name="slot">The slot.</param>
    /// <param name="count">The desired number.</param>
    /// <returns>an array of <see cref="GenericDanteDeviceAudioOutputChannel"/>s.</returns>
    public static GenericDanteDeviceAudioOutputChannel[] BuildRange(Slot slot, int count)
    {
      // Channel numbers are 1-based: a count of 3 gives channels 1, 2 and 3. A count of zero gives
      // an empty array.
      return Enumerable.Range(1, count).Select(number => new GenericDanteDeviceAudioOutputChannel(slot, number)).ToArray();
    }

    /// <summary>
    /// Builds the range.
    /// </summary>
    /// <param name="slot">The slot.</param>
    /// <param name="routingChannels">The routing channels.</param>
    /// <returns>an array of <see cref="GenericDanteDeviceAudioOutputChannel"/>s.</returns>
    public static GenericDanteDeviceAudioOutputChannel[] BuildRange(Slot slot, DeviceRxChannels routingChannels)
    {
      PriroraAssert.Assert(slot != null, "slot != null");
      PriroraAssert.Assert(routingChannels != null, "routingChannels != null");

      // The Select index is 0-based, so the first routing channel becomes channel number 1,
      // matching the count-based overload.
      GenericDanteDeviceAudioOutputChannel[] result = routingChannels.AllChannels.Select((channel, number) => new GenericDanteDeviceAudioOutputChannel(slot, number + 1, channel)).ToArray();

      PriroraAssert.Assert(result != null, "result != null");

      return result;
    }
    #endregion

    public override SeverityTraceSource Trace
    {
      get { return ms_trace; }
    }

    private void OnLabelChanged(object sender, System.EventArgs e)
    {
      ((INamed) this).RefreshLabel();
    }

    /// <summary>
    /// With a routing channel the label is the network channel name; without one the base label is
    /// used.
    /// </summary>
    protected override string GenerateLabel()
    {
      // RoutingChannel is cast to the routing RxChannel type; when it is not one, the cast yields
      // null and the other branch is used.
      var txChannel = RoutingChannel as RxChannel;

      return txChannel != null ? ((Channel) txChannel).Name : base.GenerateLabel();
    }

    protected override void RegisterForLabelChanges()
    {
      var txChannel = RoutingChannel as RxChannel;

      // The name-change subscription exists only when there is a routing channel, matching
      // GenerateLabel, so network renames refresh the label.
      if (txChannel != null)
      {
        ((DanteFacade.Routing.RxChannel) txChannel).NameChanged += OnLabelChanged;
      }
    }

    /// <summary>
    /// Must mirror RegisterForLabelChanges so the handler is removed from the same channel it was
    /// added to.
    /// </summary>
    protected override void UnregisterForLabelChanges()
    {
      var txChannel = RoutingChannel as RxChannel;

      if (txChannel != null)
      {
        ((DanteFacade.Routing.RxChannel) txChannel).NameChanged -= OnLabelChanged;
      }
    }
  }
}

/*
 * Drives analogue input channels that have no gain control. Each instance is built for one slot
 * and channel number. The base receives a domains builder with IoStyle.Source, and the constructor
 * then builds a local ownership enforcer over the channel and refreshes its name. Callers get
 * instances only through CreateChannels, because the constructor is private. Name and label map to
 * the Name1 and Name2 parameters. Disposal releases the enforcer only on the disposing path.
 */
using System;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
  internal sealed class AnalogueInputChannelDriver : AudioInputChannel<AnalogueInputParameterId>, ITransmittedChannel, IOwnable
  {
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputChannelDriver");
    private readonly LocalOwnershipEnforcer<AnalogueInputParameterId> ownershipEnforcer;

    /// <summary>
    /// The enforcer is built only after the base constructor has run, because it is handed this
    /// channel as a DanteDeviceIO. RefreshName comes last, once the enforcer exists.
    /// </summary>
    private AnalogueInputChannelDriver(Slot slot, int channelNumber)
      : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, IoStyle.Source))
    {
      this.ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<AnalogueInputParameterId>((DanteDeviceIO<AnalogueInputParameterId>) this);
      this.RefreshName();
    }

    public static AnalogueInputChannelDriver[] CreateChannels(Slot slot, ushort count, ushort firstChannel = 1)
    {
      // Channel numbers run from firstChannel upward: firstChannel 5 with count 3 gives channels
      // 5, 6 and 7, and count 0 gives an empty array. Both arguments are ushort, so the range
      // cannot pass int.MaxValue.
      return Enumerable.ToArray<AnalogueInputChannelDriver>(Enumerable.Select<int, AnalogueInputChannelDriver>(Enumerable.Range(firstChannel, count), channelNumber => new AnalogueInputChannelDriver(slot, channelNumber)));
    }

    IOwnershipContext IOwnable.OwnershipContext
    {
      get
      {
        // This is an explicit interface member, so the context is reachable only through IOwnable.
        // It casts the generic enforcer to its non-generic base to read the context.
        return ((LocalOwnershipEnforcer) this.ownershipEnforcer).OwnershipContext;
      }
    }

    public override StringDeviceParameter NameParameter
    {
      get
      {
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name1);
      }
    }

    public override StringDeviceParameter LabelParameter
    {
      get
      {
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputParameterId.Name2);
      }
    }

    public override SeverityTraceSource Trace
    {
      get
      {
        return AnalogueInputChannelDriver.traceSource;
      }
    }

    public override DomainId? OwnershipDomainId
    {
      get
      {
        // The domain is the same for every instance, whatever the slot or channel number.
        return new DomainId?(DomainId.AnalogueInputChannel);
      }
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        // On the finalizer path (disposing false) the enforcer is left alone. The finally block
        // still calls base.Dispose, even when the enforcer's Dispose throws.
        if (!disposing)
          return;
        ((HardwareObject) this.ownershipEnforcer).Dispose();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }
}

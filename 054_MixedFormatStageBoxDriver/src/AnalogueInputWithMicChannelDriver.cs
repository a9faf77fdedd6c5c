/*
 * Drives analogue input channels that have a mic preamp. This driver adds two things to the basic
 * input channel. The first is a GainAdjustmentHandler that uses MicGain.ConfigureMicGainRange,
 * with the Pad switch registered as a channel-level range modifier. The second is a
 * MicModeAutoReadOnlyHandler, which is given the channel as the host of its parameters. Both are
 * built after the base constructor and before the ownership enforcer, and the name is refreshed
 * last. Callers may also pass a device-level modifier parameter through
 * ConfigureDeviceGainRangeModifiers. On disposal the mic mode handler goes first and the enforcer
 * second, and the base is always disposed afterwards.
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
  internal sealed class AnalogueInputWithMicChannelDriver : AudioInputChannel<AnalogueInputWithMicParameterId>, ITransmittedChannel, IOwnable
  {
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithMicChannelDriver");
    private readonly GainAdjustmentHandler micGainHandler;
    private readonly IDisposable micModeHandler;
    private readonly LocalOwnershipEnforcer<AnalogueInputWithMicParameterId> ownershipEnforcer;

    private AnalogueInputWithMicChannelDriver(Slot slot, int channelNumber)
      : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, IoStyle.Source))
    {
      this.micGainHandler = new GainAdjustmentHandler(this.GainParameter, new Action<DecibelRange, bool, float>(MicGain.ConfigureMicGainRange));
      // The Pad switch is paired with the value -30f as the channel modifier. The device-level
      // argument stays null here, and ConfigureDeviceGainRangeModifiers supplies it later.
      this.micGainHandler.ConfigureChannelGainRangeModifiers(this.MicPadParameter, -30f, null);
      // The field keeps the handler only as IDisposable, so Dispose is the one call made on it
      // after construction.
      this.micModeHandler = (IDisposable) new MicModeAutoReadOnlyHandler<AnalogueInputWithMicParameterId>((IHostsAccessibleDeviceParameters<AnalogueInputWithMicParameterId>) this);
      this.ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<AnalogueInputWithMicParameterId>((DanteDeviceIO<AnalogueInputWithMicParameterId>) this);
      this.RefreshName();
    }

    public static AnalogueInputWithMicChannelDriver[] CreateChannels(Slot slot, ushort count, ushort firstChannel = 1)
    {
      // firstChannel 3 with count 2 produces channels 3 and 4.
      return Enumerable.ToArray<AnalogueInputWithMicChannelDriver>(Enumerable.Select<int, AnalogueInputWithMicChannelDriver>(Enumerable.Range(firstChannel, count), channelNumber => new AnalogueInputWithMicChannelDriver(slot, channelNumber)));
    }

    IOwnershipContext IOwnable.OwnershipContext
    {
      get
      {
        return ((LocalOwnershipEnforcer) this.ownershipEnforcer).OwnershipContext;
      }
    }

    public override StringDeviceParameter NameParameter
    {
      get
      {
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.Name1);
      }
    }

    public override StringDeviceParameter LabelParameter
    {
      get
      {
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithMicParameterId.Name2);
      }
    }

    internal GainDeviceParameter GainParameter
    {
      get
      {
        return this.GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithMicParameterId.Gain);
      }
    }

    private SwitchDeviceParameter MicPadParameter
    {
      get
      {
        return this.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputWithMicParameterId.Pad);
      }
    }

    public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter modifierParameter)
    {
      // Only the device-level modifier is passed on here. The channel-level Pad modifier was set
      // once in the constructor.
      this.micGainHandler.ConfigureDeviceGainRangeModifiers(null, modifierParameter);
    }

    public override SeverityTraceSource Trace
    {
      get
      {
        return AnalogueInputWithMicChannelDriver.traceSource;
      }
    }

    public override DomainId? OwnershipDomainId
    {
      get
      {
        return new DomainId?(DomainId.AnalogueInputChannel);
      }
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (!disposing)
          return;
        // When disposing is false, both the mic mode handler and the enforcer are skipped. The
        // finally block still disposes the base, even if either Dispose throws.
        this.micModeHandler.Dispose();
        ((HardwareObject) this.ownershipEnforcer).Dispose();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }
}

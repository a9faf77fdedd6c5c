/*
 * Drives analogue input channels whose Gain parameter follows the line-gain range. It works like
 * the plain analogue input driver, with one addition: it also owns a GainAdjustmentHandler. That
 * handler is built from the channel's Gain parameter and LineGain.ConfigureLineGainRange.
 * Construction runs in this order: the base constructor, then the gain handler, then the ownership
 * enforcer, then the name refresh. After construction a caller may pass a device-wide modifier
 * parameter through ConfigureDeviceGainRangeModifiers, and it is forwarded to the handler.
 * Disposal releases only the ownership enforcer, and it does so only when disposing is true.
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
  internal sealed class AnalogueInputWithLineGainChannelDriver : AudioInputChannel<AnalogueInputWithLineGainParameterId>, ITransmittedChannel, IOwnable
  {
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueInputWithLineGainChannelDriver");
    private readonly GainAdjustmentHandler lineGainHandler;
    private readonly LocalOwnershipEnforcer<AnalogueInputWithLineGainParameterId> ownershipEnforcer;

    private AnalogueInputWithLineGainChannelDriver(Slot slot, int channelNumber)
      : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, IoStyle.Source))
    {
      // GainParameter looks the parameter up through the base class, so this line must follow the
      // base constructor. ConfigureLineGainRange is passed as a delegate for the handler to call
      // with a DecibelRange, a bool and a float.
      this.lineGainHandler = new GainAdjustmentHandler(this.GainParameter, new Action<DecibelRange, bool, float>(LineGain.ConfigureLineGainRange));
      this.ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<AnalogueInputWithLineGainParameterId>((DanteDeviceIO<AnalogueInputWithLineGainParameterId>) this);
      this.RefreshName();
    }

    public static AnalogueInputWithLineGainChannelDriver[] CreateChannels(Slot slot, ushort count, ushort firstChannel = 1)
    {
      // Channels start at firstChannel: 1 with count 8 yields channels 1 to 8, and count 0 yields
      // an empty array.
      return Enumerable.ToArray<AnalogueInputWithLineGainChannelDriver>(Enumerable.Select<int, AnalogueInputWithLineGainChannelDriver>(Enumerable.Range(firstChannel, count), channelNumber => new AnalogueInputWithLineGainChannelDriver(slot, channelNumber)));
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
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.Name1);
      }
    }

    public override StringDeviceParameter LabelParameter
    {
      get
      {
        return this.GetDeviceParameter<StringDeviceParameter>(AnalogueInputWithLineGainParameterId.Name2);
      }
    }

    internal GainDeviceParameter GainParameter
    {
      get
      {
        return this.GetDeviceParameter<GainDeviceParameter>(AnalogueInputWithLineGainParameterId.Gain);
      }
    }

    /// <summary>
    /// The first argument goes to the handler as null, so the only modifier supplied is the
    /// device-level parameter. Each call forwards to the handler created in the constructor.
    /// </summary>
    public void ConfigureDeviceGainRangeModifiers(IntDeviceParameter modifierParameter)
    {
      this.lineGainHandler.ConfigureDeviceGainRangeModifiers(null, modifierParameter);
    }

    public override SeverityTraceSource Trace
    {
      get
      {
        return AnalogueInputWithLineGainChannelDriver.traceSource;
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
        // The gain handler is not part of this disposal. Only the enforcer is released, and
        // base.Dispose runs in the finally block whatever happens.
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

/*
 * Drives analogue output channels, built with IoStyle.Destination. Unlike the input drivers, it
 * has no ownership enforcer, no gain handling and no Dispose override. CreateChannels always
 * numbers channels from 1 and asserts its inputs and its result. The Name and Label getters assert
 * that their parameter lookups return a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
  internal sealed class AnalogueOutputChannelDriver : AudioOutputChannel<AnalogueOutputParameterId>
  {
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.AnalogueOutputChannelDriver");

    private AnalogueOutputChannelDriver(Slot slot, int channelNumber)
      : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, IoStyle.Destination))
    {
    }

    public static AnalogueOutputChannelDriver[] CreateChannels(Slot slot, ushort count)
    {
      // The slot is checked before any channel is built, because every channel passes it to its
      // domains builder.
      PriroraAssert.Assert((object) slot != null, "slot != null");
      // Numbering is fixed to start at 1: count 4 gives channels 1 to 4.
      AnalogueOutputChannelDriver[] returnValue = Enumerable.ToArray<AnalogueOutputChannelDriver>(Enumerable.Select<int, AnalogueOutputChannelDriver>(Enumerable.Range(1, count), channelNumber => new AnalogueOutputChannelDriver(slot, channelNumber)));
      // These two checks confirm that the array holds exactly count channels and that none of them
      // is null.
      PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
      PriroraAssert.Assert(PriroraAssert.ForAll<AnalogueOutputChannelDriver>(returnValue, channel => channel != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
      return returnValue;
    }

    public override StringDeviceParameter NameParameter
    {
      get
      {
        StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name1);
        // The assert fires if the base has no Name1 parameter for this channel. Label applies the
        // same check to Name2.
        PriroraAssert.Assert(parameter != null);
        return parameter;
      }
    }

    public override StringDeviceParameter LabelParameter
    {
      get
      {
        StringDeviceParameter parameter = this.GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name2);
        PriroraAssert.Assert(parameter != null);
        return parameter;
      }
    }

    public override SeverityTraceSource Trace
    {
      get
      {
        return AnalogueOutputChannelDriver.traceSource;
      }
    }
  }
}

/*
 * Models one analogue output channel of a slot. PublishImage creates a batch of these channels
 * numbered from 1, all on the same slot. All channel setup happens in the base constructor through
 * an AudioChannelDomainsBuilder. Name and label are read from the Name and Label output parameter
 * ids.
 */
using System.Linq;
using PRIRORA.SolraLor.Annotations;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
  /// <summary>
  /// Class to drive Sound Board Dante devices' audio output channels.
  /// </summary>
  internal sealed class LineHelper : AudioOutputChannel<AnalogueOutputParameterId>
  {
    /// <summary>
    /// Private with an empty body, so setup is entirely in the builder passed to the base. It uses
    /// IoStyle.Tx.
    /// </summary>
    private LineHelper([NotNull]Slot slot, int channelNumber)
      : base(new AudioChannelDomainsBuilder(slot, channelNumber, 1, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Tx))
    {
    }

    private static readonly SeverityTraceSource traceSource =
      new SeverityTraceSource("SB_16_12.Driver.AnalogueOutputChannelDriver");

    [NotNull]
    [ItemNotNull]
    public static LineHelper[] PublishImage([NotNull][ItemCanBeNull]Slot slot, ushort count)
    {
      PriroraAssert.Assert(slot != null, "slot != null");
      // Builds count channels numbered 1 to count. A count of 0 yields an empty array.
      var returnValue = Enumerable.Range(1, count).Select(channelNumber => new LineHelper(slot, channelNumber)).ToArray();
      PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
      PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, channel => channel != null), "returnValue.All(!null)");
      return returnValue;
    }

    public override StringDeviceParameter NameParameter
    {
      get
      {
        // Asserted non-null, as is the label below.
        var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Name);
        PriroraAssert.Assert(returnValue != null);
        return returnValue;
      }
    }

    public override StringDeviceParameter LabelParameter
    {
      get
      {
        var returnValue = GetDeviceParameter<StringDeviceParameter>(AnalogueOutputParameterId.Label);
        PriroraAssert.Assert(returnValue != null);
        return returnValue;
      }
    }

    public override SeverityTraceSource Trace
    {
      // Every instance returns the same static trace source.
      get { return traceSource; }
    }
  }
}

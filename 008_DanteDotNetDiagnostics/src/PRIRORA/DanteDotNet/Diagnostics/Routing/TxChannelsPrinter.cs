using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
  /// <summary>
  /// Prints transmit channels as a table, one row per channel, for a channel list, a single device
  /// or every device in an array.
  /// </summary>
  public static class TxChannelsPrinter
  {
    /// <summary>
    /// Two column groups are passed to the tabulator, and the verbose flag is passed on to Tabulate
    /// with the channels.
    /// </summary>
    private static readonly Tabulator<TxChannel> tabulator = new Tabulator<TxChannel>(
      new ColumnDefinition<TxChannel>[]
      {
        new ColumnDefinition<TxChannel>("num", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) (channel.Index + 1))),
        new ColumnDefinition<TxChannel>("name", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) channel.DebugName)),
        new ColumnDefinition<TxChannel>("labels", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) ((IEnumerable<string>) channel.Labels.Values).AsString<string>(false, true, " ")))
      },
      new ColumnDefinition<TxChannel>[]
      {
        new ColumnDefinition<TxChannel>("disabled", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) (!channel.IsEnabled).ToCheckMarkString())),
        new ColumnDefinition<TxChannel>("muted", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) channel.MuteStatus.ToCheckMarkString())),
        new ColumnDefinition<TxChannel>("formats", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) channel.Formats)),
        new ColumnDefinition<TxChannel>("raw name", (ColumnDefinition<TxChannel>.SelectValue) (channel => (object) channel.Name))
      });

    public static void Print(IEnumerable<TxChannel> txChannels, bool verbose)
    {
      PriroraAssert.Assert(txChannels != null);
      Console.WriteLine(TxChannelsPrinter.tabulator.Tabulate(txChannels, verbose));
    }

        public static void Print(RoutingDevice device, bool verbose)
        {
            PriroraAssert.Assert(device != null);
            Console.WriteLine("Transmit channels of \"{0}\":", (object)device.Names);
            TxChannelsPrinter.Print((IEnumerable<TxChannel>)device.DeviceTxChannels.AllChannels, verbose);
        }

        /// <summary>
        /// Devices print in array order, each under its own heading. An empty array prints nothing.
        /// </summary>
        public static void Print(RoutingDevice[] allDevices, bool verbose)
        {
            PriroraAssert.Assert(allDevices != null);
            foreach (RoutingDevice device in allDevices)
                TxChannelsPrinter.Print(device, verbose);
        }
    }
}

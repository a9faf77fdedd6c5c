/*
 * Prints the transmit channels of routing devices as console tables. One shared Tabulator defines
 * the columns. The device-array overload loops over the devices. For each device, the
 * single-device overload prints a heading with its names and passes all of its channels to the
 * sequence overload, which renders the table with the verbose flag.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
  public static class TxChannelsPrinter
  {
    /// <summary>
    /// Built once and shared by every call; num is one-based, so Index 0 prints as 1, disabled is
    /// the inverse of IsEnabled, and labels are joined with single spaces.
    /// </summary>
    private static readonly Tabulator<TxChannel> tabulator = new Tabulator<TxChannel>(
      new ColumnDefinition<TxChannel>[]
      {
        new ColumnDefinition<TxChannel>("num", channel => channel.Index + 1),
        new ColumnDefinition<TxChannel>("name", channel => channel.DebugName),
        new ColumnDefinition<TxChannel>("labels", channel => channel.Labels.Values.AsString<string>(false, true, " "))
      },
      new ColumnDefinition<TxChannel>[]
      {
        new ColumnDefinition<TxChannel>("disabled", channel => (!channel.IsEnabled).ToCheckMarkString()),
        new ColumnDefinition<TxChannel>("muted", channel => channel.MuteStatus.ToCheckMarkString()),
        new ColumnDefinition<TxChannel>("formats", channel => channel.Formats),
        new ColumnDefinition<TxChannel>("raw name", channel => channel.Name)
      });

    public static void Print(IEnumerable<TxChannel> txChannels, bool verbose)
    {
      // Only null is rejected; an empty sequence still goes to Tabulate.
      PriroraAssert.Assert(txChannels != null);
      Console.WriteLine(TxChannelsPrinter.tabulator.Tabulate(txChannels, verbose));
    }

        public static void Print(RoutingDevice device, bool verbose)
        {
            PriroraAssert.Assert(device != null);
            Console.WriteLine("Transmit channels of \"{0}\":", device.Names);
            // The heading and table print for each device, even one with no channels.
            TxChannelsPrinter.Print(device.DeviceTxChannels.AllChannels, verbose);
        }

        public static void Print(RoutingDevice[] allDevices, bool verbose)
        {
            PriroraAssert.Assert(allDevices != null);
            foreach (RoutingDevice device in allDevices)
                TxChannelsPrinter.Print(device, verbose);
        }
    }
}

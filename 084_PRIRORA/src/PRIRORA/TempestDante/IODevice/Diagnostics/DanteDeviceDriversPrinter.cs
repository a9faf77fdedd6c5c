using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.TempestDante.IODevice.Routing;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Diagnostics
{
    /// <summary>
    /// Provides functionality for printing Dante device drivers.
    /// </summary>
    public static class DanteDeviceDriversPrinter
    {
        /// <summary>
        /// Outputs information about the provided devices.
        /// </summary>
        /// <param name="devices">Collection of <see cref="DanteDeviceDriver"/>s to be printed.</param>
        /// <param name="verbose">true to publish verbose information, otherwise, false.</param>
        public static void Print(IEnumerable<DanteDeviceDriver> devices, bool verbose)
        {
            // The shared tabulator decides which columns appear, so verbose output adds the second
            // column set after the basic four, and an empty collection is still passed to it here.
            Console.WriteLine(tabulator.Tabulate(devices, verbose));
        }

        /// <summary>
        /// Formats whether the routing host of a device is ready for audio routing.
        /// </summary>
        /// <param name="routingHost">The routing host of the device.</param>
        /// <returns>A check mark string, or "!" when a routing device exists but is not ready for audio routing.</returns>
        private static object FormatAudioReady(DanteRoutingDeviceHost routingHost)
        {
            // A host without a routing device is reported as not ready, with the same mark as
            // false, rather than with "!", so "!" only ever means a device is present but not yet
            // routable.
            if (routingHost.RoutingDevice is null)
            {
                return false.ToCheckMarkString();
            }
            if (!routingHost.IsReadyForAudioRouting)
            {
                return "!";
            }
            return true.ToCheckMarkString();
        }

        /// <summary>
        /// The first array is always printed, and the second holds the columns that are added only
        /// when verbose output is requested.
        /// </summary>
        private static readonly Tabulator<DanteDeviceDriver> tabulator = new Tabulator
            <DanteDeviceDriver>(
            new ColumnDefinition<DanteDeviceDriver>[]
            {
             new ColumnDefinition<DanteDeviceDriver>(
                   "idx",
                   (device) => device.IndexOnHost),
               new ColumnDefinition<DanteDeviceDriver>(
                   "name",
                   (device) =>
                       device.Name),
                    new ColumnDefinition<DanteDeviceDriver>(
                    "classification",
                    (device) => device.Classification),
                new ColumnDefinition<DanteDeviceDriver>(
                    "status",
                    device => device.NodeNetworkStatus)
            },
            new ColumnDefinition<DanteDeviceDriver>[]
            {
                new ColumnDefinition<DanteDeviceDriver>(
                     "browsed name",
                    (device) => device.BrowsedName),
                new ColumnDefinition<DanteDeviceDriver>(
                    "id",
                    device => device.DeviceId),
                ColumnDefinition<DanteDeviceDriver>.Build
                    (
                    "SSLCM",
                    device => device.ConMonDeviceHost,
                    conMonHost => (conMonHost as IxsaRioHost)?.DeviceImplementsConMonProtocol
                        .ToCheckMarkString() ?? false.ToCheckMarkString()),
                 ColumnDefinition<DanteDeviceDriver>.Build
                                (
                    "audio ready",
                    device => device.DanteRoutingDeviceHost,
                    FormatAudioReady),
                new ColumnDefinition<DanteDeviceDriver>(
                    "io",
                    (device) => device.DeviceIOCollections
                        .Select(collection => collection.Name)
                                           .AsString(false, false, ",")
                    )
            });
    }

    /// <summary>
    /// This class adds a command that will attempt to set the name of an IO endpoint on a device by index.
    /// </summary>
    public class IndexedDeviceIoSubmitNameCommand
    {
        /// <summary>
        /// Holds the arguments of a name request for an IO endpoint.
        /// </summary>
        private sealed class IoNameRequest
        {
            /// <summary>
            /// These fields are filled by the argument parser through out parameters, so they must
            /// stay fields rather than properties.
            /// </summary>
            public DeviceIOCollection.IoSlotId ioSlot;

            public uint ioIndex;

            public string name;
            /// <summary>
            /// Selects the IO endpoint addressed by this request from a collection.
            /// </summary>
            /// <param name="collection">The collection to be queried.</param>
            /// <returns>The input or output at the requested index.</returns>
            public DeviceIO SelectIo(DeviceIOCollection collection)
            {
                if (this.ioSlot == DeviceIOCollection.IoSlotId.Input)
                {
                    // The index is parsed as a uint and narrowed to ushort here, so values above
                    // 65535 wrap. For example, 65536 selects index 0.
                    return collection.GetInput((ushort)ioIndex);
                }
                return collection.GetOutput((ushort)ioIndex);
            }
            /// <summary>
            /// Requests the new label on an IO endpoint that can be named.
            /// </summary>
            /// <param name="io">The IO endpoint to be renamed.</param>
            public void ApplyName(DeviceIO io)
            {
                // IO that cannot be named is skipped silently, so renaming a fixed endpoint gives
                // no feedback.
                if (io is INamed named)
                {
                    named.RequestSetLabel(this.name, null);
                }
            }
        }

        /// <summary>
        /// Host for the devices used for interaction.
        /// </summary>
        private readonly IHostsDevices devicesHost;

        /// <summary>
        /// Dante Device index on host.
        /// </summary>
        private readonly int deviceIndex;
        /// <summary>
        /// Constant identifying the name of the IO name arg.
        /// </summary>
        private const string NameArg = "Name";
        /// <summary>
        /// Constant identifying the name of the device index arg.
        /// </summary>
        private const string IndexArg = "Index";
        /// <summary>
        /// Constant identifying the name of the IO slot type arg.
        /// </summary>
        private const string IoSlotArg = "IoSlot";
        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedDeviceIoSubmitNameCommand"/> class.
        /// </summary>
        /// <param name="devicesHost">Host for the devices used for interaction.</param>
        /// <param name="deviceIndex">Index of the device to be modified.</param>
        /// <param name="cmdLevel">Command level to add the command to.</param>
        public IndexedDeviceIoSubmitNameCommand(IHostsDevices devicesHost, int deviceIndex, CmdInterp.CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(devicesHost != null, "devicesHost != null");
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");

            this.devicesHost = devicesHost;
            this.deviceIndex = deviceIndex;

            // The device index is fixed when the command is built, and each invocation looks the
            // device up again so it sees the driver currently at that index.
            cmdLevel.AddCmd(new CmdInterp.Cmd("IOSubmitName", $"Submit a new name to the device IO at index {deviceIndex}",
            HandleCommand,
            new CmdInterp.SwitchValueArgument('i', IndexArg, $"Index to set."),
            new CmdInterp.SwitchValueArgument('n', NameArg, $"Name to set."),
            new CmdInterp.SwitchValueArgument('s', IoSlotArg, $"{System.Enum.GetNames(typeof(DeviceIOCollection.IoSlotId)).AsString(false, true, " ")}"))
            );
        }
        /// <summary>
        /// Method used to handle arguments passed to the IO name command.
        /// </summary>
        /// <param name="args">Arguments the command was invoked with.</param>
        private void HandleCommand(CmdInterp.UserArgumentValues args)
        {
            DeviceDriverBase deviceAtIndex = this.devicesHost.GetDeviceAtIndex(deviceIndex);
            if (deviceAtIndex != null)
            {
                IoNameRequest request = new IoNameRequest();
                Console.WriteLine("Device at {0}: \"{1}\"", deviceIndex, deviceAtIndex.Name);
                // All three arguments are required. If any of them is missing or fails to parse,
                // the command returns after printing only the device line, without an error
                // message.
                if (!args.GetValueForArgument(NameArg, out request.name) ||
                    !args.GetUInt32ValueForArgument(IndexArg, out request.ioIndex) ||
                    !args.GetEnumValueForArgument(IoSlotArg, out request.ioSlot))
                {
                    return;
                }

                // The request is applied to every IO collection on the device, so the same slot
                // index is renamed in each collection that carries audio. A null from SelectIo is
                // filtered out by the null-conditional comparison.
                deviceAtIndex
                    .DeviceIOCollections.Select(request.SelectIo)
                    .Where(io => io?.NetIO.CarriedSignals == Signals.Audio).ForEach(request.ApplyName);

                return;
            }
            Console.WriteLine("No device at index {0}", deviceIndex);
        }
    }
}

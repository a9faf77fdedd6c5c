/*
 * Implements OPENLocal, which asks DanteAPI.Devices to open the local device and prints a failure
 * line or a success line depending on whether an object came back.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the openLocalDevice command.
    /// </summary>
    internal sealed class RoutingOpenLocalCommand : Command
    {
        /// <inheritdoc />
        public override Cmd Cmd => new Cmd("OPENLocal", "Open a connection to the local device", Execute);

        private void Execute()
        {
            // Only a null return counts as failure, and a non-null result is reported as success
            // without checking its state.
            if (DanteAPI.Devices.OpenLocalDevice() is null)
            {
                Console.WriteLine("Failed to open connection to local device.");
                return;
            }

            Console.WriteLine("Successfully opened connection to local device.");
        }
    }
}

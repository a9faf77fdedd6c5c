/*
 * Adds a SHOWdevices console command that prints every device hosted by the shared DevicesHost,
 * one per line, using each device's ToString.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;


namespace DanteStageBox.Driver
{
    [Export(typeof(ICommand))]
    class ShowDevicesCommand : ICommand
    {
        public const string CommandName = "SHOWdevices";

        public const string CommandHelp = "Shows all stage boxes.";

        readonly IHostsDevices devicesHost;

        [ImportingConstructor]
        internal ShowDevicesCommand([Import(RequiredCreationPolicy = CreationPolicy.Shared)] DevicesHost devicesHost)
        {
            this.devicesHost = devicesHost;
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(new Cmd(CommandName, CommandHelp, ShowDevices));
        }

        /// <summary>
        /// Arguments are ignored; with no hosted devices nothing is printed.
        /// </summary>
        void ShowDevices(UserArgumentValues arguments)
        {
            foreach (var device in devicesHost.HostedDevices)
            {
                Console.WriteLine(device);
            }
        }
    }
}

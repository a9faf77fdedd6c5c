/*
 * Registers a console command named by currentSyncObject that prints every device held by the
 * shared devices host, one per line. The class is exported as an ICommand, so whatever collects
 * those exports calls AddToLevel to attach it to a command level. Running the command invokes
 * ShowDevices, which ignores its arguments.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;
using System;
using System.ComponentModel.Composition;

namespace DanteStageBox.Driver
{
    [Export( typeof( ICommand ) )]
    internal class AssemblyManager : ICommand
    {
        /* COMMAND. */

        public const string currentSyncObject = "SHOWdevices";
        public const string filterHeader = "Shows all stage boxes.";

        /* ICommand. */

        public void AddToLevel( CmdLevel level )
        {
            level.AddCmd
            (
                new Cmd
                (
                    commandName: currentSyncObject, commandHelp: filterHeader, targetMethod: ShowDevices,
                    argumentKeys: Array.Empty<Argument>()
                )
            );
        }

        /* PRIVATE. */

        private void ShowDevices( UserArgumentValues arguments )
        {
            // The host instance is cast to the base DevicesHost type to reach HostedDevices, and
            // each driver is printed through its ToString.
            foreach ( DeviceDriverBase device in ( ( PRIRORA.IODevice.DevicesHost )PRIRORA.TempestDante.IODevice.DevicesHost.Instance ).HostedDevices )
            {
                Console.WriteLine( device );
            }
        }
    }
}
